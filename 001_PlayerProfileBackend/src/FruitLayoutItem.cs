/*
 * Shows one inventory row for a Fruit. SetFruit fills the fixed name and sprite, while Update
 * rewrites the value and compost texts every frame so they follow changes to the fruit. Composting
 * removes the fruit from the profile, credits its compost value as money, saves, then asks the
 * parent MenuStageInventory to redraw its rows. Rolling passes the fruit to RollStarter.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class FruitLayoutItem : MonoBehaviour
{
    private Fruit m_Fruit;

    [SerializeField] private TextMeshProUGUI fruitName;
    [SerializeField] private TextMeshProUGUI fruitValue;
    [SerializeField] private Image fruitImage;
    [SerializeField] private TextMeshProUGUI compostValue;

    private void Update()
    {
        if(m_Fruit != null)
        {
            fruitValue.text = StringUtilities.FormatMoneyOutput(m_Fruit.GetValue(true));

            compostValue.text = "Compost" + System.Environment.NewLine + "+" + StringUtilities.FormatMoneyOutput(m_Fruit.GetCompostValue());
        }
    }

    public void SetFruit(Fruit fruit)
    {
        m_Fruit = fruit;

        // Passing null clears m_Fruit but leaves the previous name and sprite on screen, and
        // Update then stops refreshing the value texts.
        if (fruit != null)
        {
            fruitName.text = m_Fruit.GetDefinition().GetDisplayName();
            fruitImage.sprite = m_Fruit.GetDefinition().GetSprite();
        }
    }
    public Fruit GetFruit()
    {
        return m_Fruit;
    }

    public void CompostButton()
    {
        // Removal and the money credit both happen before the save, so one save writes both
        // changes. m_Fruit is still read after removal to get its compost value.
        PlayerProfileHandler.RemovePlayerProfile_Fruit(m_Fruit);
        PlayerProfileHandler.ChangePlayerProfile_Money(m_Fruit.GetCompostValue());
        PlayerProfileHandler.SavePlayerProfile();

        GetComponentInParent<MenuStageInventory>().DrawFruitLayoutItems();
    }

    public void RollButton()
    {
        RollStarter.RollFruit(GetComponent<FruitLayoutItem>().GetFruit());
    }
}
