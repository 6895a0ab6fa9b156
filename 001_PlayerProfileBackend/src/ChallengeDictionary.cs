/*
 * Keeps one challenge set per fruit type and resizes that list to match a given list of fruit type
 * names. Lookups index the list by the fruit type's numeric enum value, so the order of the sets
 * must follow the enum order.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Challenges/Challenge Dictionary")]
public class ChallengeDictionary : ScriptableObject
{
    [SerializeField] List<ChallengeSet> challengeSets = new List<ChallengeSet>();

    public ChallengeSet[] GetAllSets()
    {
        return challengeSets.ToArray();
    }

    public ChallengeLevel GetLevel(int level, FruitTypes fruitType)
    {
        return challengeSets[(int)fruitType].GetLevel(level);
    }

    public ChallengeSet[] CreateChallengeSetsIfNeeded(string[] fruitTypeNames)
    {
        List<ChallengeSet> challengeSetsCreated = new List<ChallengeSet>();

        int numFruitTypes = fruitTypeNames.Length;
        // Growing names each new set after the fruit name at its index; for example, 3 sets and 5
        // names adds sets named names[3] and names[4]. Shrinking destroys the removed sets as
        // assets. Only newly created sets are returned.
        if (challengeSets.Count < numFruitTypes)
        {
            while (challengeSets.Count < numFruitTypes)
            {
                ChallengeSet cS = ScriptableObject.CreateInstance<ChallengeSet>();
                cS.name = fruitTypeNames[challengeSets.Count];
                challengeSets.Add(cS);
                challengeSetsCreated.Add(cS);
            }
        }
        else if (challengeSets.Count > numFruitTypes)
        {
            while (challengeSets.Count > numFruitTypes)
            {
                DestroyImmediate(challengeSets[challengeSets.Count - 1], true);
                challengeSets.RemoveAt(challengeSets.Count - 1);
            }
        }

        return challengeSetsCreated.ToArray();
    }
}
