/// <summary>
/// Nests the challenge kind enum; None is zero, the default, and each goal measure has both a
/// Single and a Cumulative variant.
/// </summary>
public static class ChallengeData
{
    public enum ChallengeTypes
    {
        None,
        SingleDistance,
        CumulativeDistance,
        SingleScrapCollection,
        CumulativeScrapCollection,
        SingleMountsGoal,
        CumulativeMountsGoal,
        SingleTrickPointsChallenge,
        CumulativeTrickPointsChallenge,
        SingleAirTimeChallenge,
        CumulativeAirTimeChallenge
    }
}
