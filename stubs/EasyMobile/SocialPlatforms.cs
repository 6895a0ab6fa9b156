// Stand-in for Unity's UnityEngine.SocialPlatforms (engine types EasyMobile's leaderboards hand back): a score and the query scopes.
namespace UnityEngine.SocialPlatforms
{
    public interface IScore
    {
        string leaderboardID { get; }
        string userID { get; }
        long value { get; }
        int rank { get; }
    }

    public enum TimeScope
    {
        AllTime
    }

    public enum UserScope
    {
        Global
    }
}
