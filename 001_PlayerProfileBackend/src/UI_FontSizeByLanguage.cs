/*
 * Sets the font size of the TextMeshPro text on this object from a per-language value chosen by
 * the current I2 Localization language code. OnEnable applies the size at once and then registers
 * SetSize as the callback of the Localize component on the same object, which must be present.
 * Reset copies the text's current size into every language field, so all languages start from the
 * size the text already has.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
 
public class UI_FontSizeByLanguage : MonoBehaviour
{
    [SerializeField] private float englishSize = 30;
    [SerializeField] private float simplifiedChineseSize = 30;
    [SerializeField] private float traditionalChineseSize = 30;
    [SerializeField] private float frenchSize = 30;
    [SerializeField] private float italianSize = 30;
    [SerializeField] private float germanSize = 30;
    [SerializeField] private float spanishSize = 30;
    [SerializeField] private float japeneseSize = 30;
    [SerializeField] private float koreanSize = 30;
    [SerializeField] private float portugueseSize = 30;
    [SerializeField] private float russianSize = 30;
    [SerializeField] private float turkishSize = 30;

    void OnEnable()
    {
        SetSize();
        Localize l = GetComponent<Localize>();
        l.LocalizeCallBack.Target = this;
        // The callback is found by this string, so renaming SetSize stops the Localize component
        // from calling it without any compile error.
        l.LocalizeCallBack.MethodName = "SetSize";

    }

    void SetSize()
    {
        TextMeshProUGUI tmp = GetComponent<TextMeshProUGUI>();
        // Without a TextMeshProUGUI on this object the method leaves everything unchanged.
        if (!tmp)
        {
            return;
        }
        switch (LocalizationManager.CurrentLanguageCode)
        {
            case "en":
                tmp.fontSize = englishSize;
                break;
            case "zh-CN":
                tmp.fontSize = simplifiedChineseSize;
                break;
            case "fr":
                tmp.fontSize = frenchSize;
                break;
            case "it":
                tmp.fontSize = italianSize;
                break;
            case "de":
                tmp.fontSize = germanSize;
                break;
            case "es":
                tmp.fontSize = spanishSize;
                break;
            // Mexican Spanish uses the same size as Spanish.
            case "es-MX":
                tmp.fontSize = spanishSize;
                break;
            case "zh-TW":
                tmp.fontSize = traditionalChineseSize;
                break;
            case "ja":
                tmp.fontSize = japeneseSize;
                break;
            case "ko":
                tmp.fontSize = koreanSize;
                break;
            case "pt":
                tmp.fontSize = portugueseSize;
                break;
            case "ru":
                tmp.fontSize = russianSize;
                break;
            case "tr":
                tmp.fontSize = turkishSize;
                break;
            // Codes are matched exactly, so a regional code such as "pt-BR" does not fall back to
            // "pt"; it lands here, logs an error and keeps the current size.
            default:
                Debug.LogError(LocalizationManager.CurrentLanguageCode + " not supported in dynamic sizing system");
                break;
        }

    }

    void Reset()
    {
       TextMeshProUGUI tmp = GetComponent<TextMeshProUGUI>();
       // With no text component the fields keep their default of 30.
       if (tmp)
       {
           englishSize = tmp.fontSize;
           simplifiedChineseSize = tmp.fontSize;
           traditionalChineseSize = tmp.fontSize;
           frenchSize = tmp.fontSize;
           italianSize = tmp.fontSize;
           germanSize = tmp.fontSize;
           spanishSize = tmp.fontSize;
           japeneseSize = tmp.fontSize;
           koreanSize = tmp.fontSize;
           portugueseSize = tmp.fontSize;
           russianSize = tmp.fontSize;
           turkishSize = tmp.fontSize;
       }
    }
}
