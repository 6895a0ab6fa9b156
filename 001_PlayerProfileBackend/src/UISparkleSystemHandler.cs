/*
 * A static singleton that holds the sparkle prefab and a pair of purple sprites. It can turn a
 * button into a sparkling purple one, and it gives UISparkleSystem its prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISparkleSystemHandler : MonoBehaviour
{
    private static UISparkleSystemHandler instance;

    [SerializeField] private UISparkle sparklePrefab;

    [SerializeField] private Sprite purpleNormal;
    [SerializeField] private Sprite purplePressed;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Does nothing when no handler exists. Otherwise it adds a sparkle system and swaps the
    /// button's sprite to purple.
    /// </summary>
    public static void BedazzleButton(Button button)
    {
        if (instance == null)
        {
            return;
        }

        button.gameObject.AddComponent<UISparkleSystem>();

        Image img = button.targetGraphic.GetComponent<Image>();

        img.sprite = instance.purpleNormal;

        // A fresh SpriteState keeps only the old disabled sprite and sets the purple pressed
        // sprite, so the highlighted and selected sprites are left unset.
        SpriteState spriteState = new SpriteState();
        spriteState.disabledSprite = button.spriteState.disabledSprite;
        spriteState.pressedSprite = instance.purplePressed;
        button.spriteState = spriteState;
    }

    /// <summary>
    /// Returns null when there is no handler or no prefab assigned, and UISparkleSystem checks for
    /// that case.
    /// </summary>
    public static UISparkle GetSparklePrefab()
    {
        if (instance == null)
        {
            return null;
        }
        else if (instance.sparklePrefab == null)
        {
            return null;
        }

        return instance.sparklePrefab;
    }
}
