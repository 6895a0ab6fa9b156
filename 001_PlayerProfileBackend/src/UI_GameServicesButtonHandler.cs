/*
 * On start, shows the Google Play button and hides the achievement button; both must be assigned
 * in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_GameServicesButtonHandler : MonoBehaviour
{
    [SerializeField] private Button AchievementButton;
    [SerializeField] private Button GooglePlayButton;

    private void Start()
    {
        GooglePlayButton.gameObject.SetActive(true);
        AchievementButton.gameObject.SetActive(false);
    }

}
