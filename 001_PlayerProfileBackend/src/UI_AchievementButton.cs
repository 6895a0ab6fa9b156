using UnityEngine;
using UnityEngine.UI;

public class UI_AchievementButton : MonoBehaviour
{
    Button achievementButton;

    // Start is called before the first frame update
    void Start()
    {
        achievementButton = GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame so the button follows sign-in changes without an event.
        if (ServicesSignInHandler.IsSignedIn())
        {
            achievementButton.interactable = true;
        }
        else if (!ServicesSignInHandler.IsSignedIn())
        {
            achievementButton.interactable = false;
        }
    }
}
