/*
 * Keeps one randomly chosen variant of a chunk section, discards the rest, and returns the kept
 * index.
 */
using UnityEngine;

public class LevelChunkSubSection : MonoBehaviour
{
    [SerializeField]
    private GameObject[] sectionPossibilities;

    public int EvaluateSubSection()
    {
        int index = UnityEngine.Random.Range(0, sectionPossibilities.Length);

        for(int i = 0; i < sectionPossibilities.Length; i++)
        {
            if(i == index)
            {
                sectionPossibilities[i].SetActive(true);
            }
            else
            {
                // Deactivated first because Destroy waits until the end of the frame.
                sectionPossibilities[i].SetActive(false);
                Destroy(sectionPossibilities[i]);
            }
        }
        return index;
    }
}
