/*
 * Plays a full-screen hit flash through a single shared effector. HitFlash gets the effector,
 * creating one through the standard canvas loader if none is registered. It stops that effector's
 * running coroutines and restarts the flash, so repeated hits restart the fade from transparent.
 * The flash raises the image's alpha to 0.75 and fades it back to 0, moving 75% of the remaining
 * gap per frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenEffector : MonoBehaviour
{
    public Image hitFlash;

    static ScreenEffector instance;

    void Awake()
    {
        // A second effector removes itself when one is already registered.
        if (instance != null)
        {
            if (gameObject != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Destroy(this);
            }
        }
    }

    static ScreenEffector InstanceCheck()
    {
        if (instance == null)
        {
            Debug.Log("There is no Screen Effector.  Going to create one.");
            instance = StandardCanvasLoader.CreateStandardScreenEffector();
        }

        return instance;
    }

    public static void HitFlash()
    {
        ScreenEffector instance = InstanceCheck();
        instance.StopAllCoroutines();
        instance.StartCoroutine(instance.HitFlashCoroutine(instance));
    }

    IEnumerator HitFlashCoroutine(ScreenEffector screenEffector)
    {
        Color opaque = screenEffector.hitFlash.color;
        opaque.a = 0.75f;
        Color transparent = screenEffector.hitFlash.color;
        transparent.a = 0f;
        
        float speed = 0.75f;

        screenEffector.hitFlash.color = transparent;

        // Ends once alpha is within 0.05 of 0.75. From 0, alpha goes to 0.5625 and then 0.703, so
        // the rise lasts two frames before snapping.
        while (screenEffector.hitFlash.color.a < opaque.a - 0.05f)
        {
            screenEffector.hitFlash.color = Color.Lerp(screenEffector.hitFlash.color, opaque, speed);
            yield return null;
        }

        screenEffector.hitFlash.color = opaque;

        // Falling from 0.75, alpha goes to 0.1875 and then 0.047, which ends the fade.
        while (screenEffector.hitFlash.color.a > transparent.a + 0.05f)
        {
            screenEffector.hitFlash.color = Color.Lerp(screenEffector.hitFlash.color, transparent, speed);
            yield return null;
        }

        screenEffector.hitFlash.color = transparent;
    }
}
