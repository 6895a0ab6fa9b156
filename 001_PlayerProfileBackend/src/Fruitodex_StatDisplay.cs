/*
 * Fills one stat row by setting its localized name from a term and showing the already formatted
 * value text.
 */
using UnityEngine;
using TMPro;

public class Fruitodex_StatDisplay : MonoBehaviour
{
    [SerializeField] private I2.Loc.Localize statNameDisplay;
    [SerializeField] private TextMeshProUGUI statDisplay;

    public void UpdateDisplay(string localizationTerm, string stat)
    {
        statNameDisplay.SetTerm(localizationTerm);
        statDisplay.text = stat; 
    }
}
