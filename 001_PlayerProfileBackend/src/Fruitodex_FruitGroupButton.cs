using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Selection button for a fruit group. Its image list is built once and then only recoloured.
/// </summary>
public class Fruitodex_FruitGroupButton : MonoBehaviour
{
    private Button m_Button;
    private FruitTypes displayFruitType;
    private FruitGroup fruitGroup; 

    [SerializeField] private UnityEngine.UI.Image fruitTypeImage;
    [SerializeField] private I2.Loc.Localize knownFruitTypeText;
    [SerializeField] private TextMeshProUGUI knownFruitTypeTextDisplay; 
    [SerializeField] private I2.Loc.Localize unknownFruitTypeText;
    [SerializeField] private TextMeshProUGUI unknownFruitTypeTextDisplay; 
    [SerializeField] private UnityEngine.UI.Image fruitImagePrefab;
    [SerializeField] private RectTransform fruitImageLayoutGroup;

    private List<UnityEngine.UI.Image> fruitImages = new List<UnityEngine.UI.Image>(); 


    private void Awake()
    {
        m_Button = GetComponent<Button>();

        // Forced localization keeps the label text current even while the label objects are
        // inactive.
        this.knownFruitTypeText.AlwaysForceLocalize = true;
        this.unknownFruitTypeText.AlwaysForceLocalize = true; 
    }

    public void UpdateData(FruitTypes fruitType, Sprite sprite, FruitGroup data)
    {
        displayFruitType = fruitType;
        this.fruitTypeImage.sprite = sprite;
        this.knownFruitTypeText.SetTerm(StringUtilities.GetFruitTypeLocalizationTerm(fruitType));

        this.fruitGroup = data; 
    }

    public void SubscribeToButton(UnityAction onClickAction)
    {
        if (m_Button == null)
        {
            m_Button = this.GetComponent<Button>(); 
        }

        m_Button.onClick.AddListener(onClickAction);
    }

    public void UpdateDiscoveredStatus()
    {
        bool hasDiscovevedFruitType = PlayerProfileHandler.GetPlayerProfile_FruitStats().HasDiscoveredFruitType(this.displayFruitType);

        if (hasDiscovevedFruitType)
        {
            // Enable the button
            m_Button.interactable = true;

            // Set the image to white
            fruitTypeImage.color = Color.white;

            // Show individual fruit pictures 
            fruitImageLayoutGroup.gameObject.SetActive(true);
            UpdateFruitImagesDiscoveredStatus();


            // Show name of fruit type
            knownFruitTypeText.gameObject.SetActive(true);
            unknownFruitTypeText.gameObject.SetActive(false);
            
            // Bedazzle if complete
            if(PlayerProfileHandler.GetPlayerProfile_FruitStats().NumberOfFruitInGroupDiscovered(fruitGroup) == fruitGroup.GetFruitInGroup().Length)
            {
                UISparkleSystemHandler.BedazzleButton(m_Button);
            }

            StringUtilities.ClearTMProColor(this.knownFruitTypeTextDisplay);
            this.knownFruitTypeText.SetTerm(StringUtilities.GetFruitTypeLocalizationTerm(this.displayFruitType));
        }
        else
        {
            // Disable the button
            m_Button.interactable = false;

            // Set the image to black
            fruitTypeImage.color = Color.black;

            // Hide individual fruit pictures 
            fruitImageLayoutGroup.gameObject.SetActive(false);

            // Hide name of fruit type
            knownFruitTypeText.gameObject.SetActive(false);
            unknownFruitTypeText.gameObject.SetActive(true);

            StringUtilities.FormatNotInteractable(unknownFruitTypeTextDisplay);

            unknownFruitTypeText.SetTerm("FruitTypes/UnknownType"); 
        }
    }

    /// <summary>
    /// FruitImages should be used as the images to show whether a fruit is unlocked or not. They must follow the order
    /// found in the FruitData of this group
    /// </summary>
    private void UpdateFruitImagesDiscoveredStatus()
    {
        // If this is the first time we are updating the images, we need to create the correct amount of buttons first
        if (fruitImages.Count == 0)
        {
            for (int i = 0; i < fruitGroup.GetFruitInGroup().Length; i++)
            {
                UnityEngine.UI.Image image = GameObject.Instantiate(fruitImagePrefab, fruitImageLayoutGroup);

                // Update the image
                image.sprite = fruitGroup.GetFruitInGroup()[i].fruitSprite;

                // Does the user have this fruit unlocked?
                if (PlayerProfileHandler.GetPlayerProfile_FruitStats().HasDiscoveredFruit(fruitGroup.GetFruitType(),
                    fruitGroup.GetFruitInGroup()[i].discoveryName) == true)
                {
                    // Make the image white 
                    image.color = Color.white; 
                }
                else
                {
                    // Make the image black
                    image.color = new Color(0f, 0f, 0f, 0.8f);
                }

                fruitImages.Add(image); 
            }
        }
        // Otherwise, we already have all of the fruit
        else
        {
            for (int i = 0; i < fruitGroup.GetFruitInGroup().Length; i++)
            {
                if (i >= fruitImages.Count)
                {
                    return; 
                }

                UnityEngine.UI.Image image = fruitImages[i];

                // Update the image
                image.sprite = fruitGroup.GetFruitInGroup()[i].fruitSprite;

                // Does the user have this fruit unlocked?
                if (PlayerProfileHandler.GetPlayerProfile_FruitStats().HasDiscoveredFruit(fruitGroup.GetFruitType(), 
                    fruitGroup.GetFruitInGroup()[i].discoveryName) == true)
                {
                    // Make the image white 
                    image.color = Color.white;
                }
                else
                {
                    // Make the image black
                    image.color = new Color(0f, 0f, 0f, 0.8f); 
                }
            }
        }

    }
}
