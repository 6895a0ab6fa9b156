/*
 * Defines one level as exactly three challenge slots, each with a challenge asset and a challenge
 * type. Every getter and setter first rejects indices outside 0 to 2 with a logged error. It then
 * pads or trims the matching list to three entries before touching it, so a list stored with
 * another length is repaired on first access. The two lists are checked separately, so accessing
 * one never resizes the other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ChallengeLevel : ScriptableObject
{
    public const int CHALLENGES_PER_LEVEL = 3;

    [SerializeField]
    private List<ChallengeData.ChallengeTypes> challengeTypes;

    [SerializeField]
    private List<Challenge> challengesToComplete;

    public Challenge GetChallenge(int index)
    {
        // An out-of-range index returns null, the same value an empty slot holds, so callers can't
        // tell the two apart.
        if (index < 0 || index >= CHALLENGES_PER_LEVEL)
        {
            Debug.LogError("Invalid Index");
            return null;
        }

        CheckChallengeCount();
        return challengesToComplete[index];
    }

    public void SetChallenge(int index, Challenge challenge)
    {
        if (index < 0 || index >= CHALLENGES_PER_LEVEL)
        {
            Debug.LogError("Invalid Index");
            return;
        }

        CheckChallengeCount();
        challengesToComplete[index] = challenge;
    }

    public ChallengeData.ChallengeTypes GetChallengeType(int index)
    {
        if (index < 0 || index >= CHALLENGES_PER_LEVEL)
        {
            Debug.LogError("Invalid Index");
            // None is also the value used to pad empty type slots.
            return ChallengeData.ChallengeTypes.None;
        }

        CheckChallengeTypeCount();
        return challengeTypes[index];
    }

    public void SetChallengeType(int index, ChallengeData.ChallengeTypes _challengeType)
    {
        if (index < 0 || index >= CHALLENGES_PER_LEVEL)
        {
            Debug.LogError("Invalid Index");
            return;
        }

        CheckChallengeTypeCount();
        challengeTypes[index] = _challengeType;
    }

    /// <summary>
    /// A null list is replaced with an empty one and then filled with null slots up to three.
    /// </summary>
    private void CheckChallengeCount()
    {
        if (challengesToComplete == null)
            challengesToComplete = new List<Challenge>();

        if (challengesToComplete.Count < CHALLENGES_PER_LEVEL)
        {
            while (challengesToComplete.Count < CHALLENGES_PER_LEVEL)
            {
                challengesToComplete.Add(null);
            }
        }
        else if (challengesToComplete.Count > CHALLENGES_PER_LEVEL)
        {
            // Extra entries are removed from the end, and each non-null one is destroyed with
            // asset destruction allowed, so trimming deletes those challenge assets.
            while (challengesToComplete.Count > CHALLENGES_PER_LEVEL)
            {
                int index = challengesToComplete.Count - 1;
                if (challengesToComplete[index] != null)
                {
                    DestroyImmediate(challengesToComplete[index], true);
                }
                challengesToComplete.RemoveAt(index);
            }
        }
    }

    private void CheckChallengeTypeCount()
    {
        if (challengeTypes == null)
            challengeTypes = new List<ChallengeData.ChallengeTypes>();

        if (challengeTypes.Count < CHALLENGES_PER_LEVEL)
        {
            while (challengeTypes.Count < CHALLENGES_PER_LEVEL)
            {
                challengeTypes.Add(ChallengeData.ChallengeTypes.None);
            }
        }
        else if (challengeTypes.Count > CHALLENGES_PER_LEVEL)
        {
            // Type entries are plain enum values, so extra ones are simply dropped with nothing to
            // destroy.
            while (challengeTypes.Count > CHALLENGES_PER_LEVEL)
            {
                int index = challengeTypes.Count - 1;
                challengeTypes.RemoveAt(index);
            }
        }
    }
}
