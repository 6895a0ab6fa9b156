/*
 * Each frame sums the fruit on every tree in the player profile and shows the badge with that
 * total, hiding it at zero. The text is only rewritten while visible.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
public class OrchardIconNotificationBadge : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI number;
    [SerializeField] private GameObject root;
    private void Update()
    {
        List<FruitTree> playerProfile_Trees = PlayerProfileHandler.GetPlayerProfile_Trees();
        int fruitCount = 0;
        foreach (FruitTree fruitTree in playerProfile_Trees)
        {
            fruitCount += fruitTree.GetNumberOfFruitOnTree();
        }
        this.root.SetActive(fruitCount > 0);
        if (fruitCount > 0)
        {
            this.number.text = fruitCount.ToString();
        }
    }
}
