/*
 * Starts a roll of a fruit: the static RollFruit forwards to the scene's registered instance,
 * which closes the orchard menu, activates objects, equips the fruit and unpauses time, then loads
 * the roll scene when the cannon animation calls back.
 */
using UnityEngine;

public class RollStarter : MonoBehaviour
{
    const string rollSceneName = "Endless_Test_Level";

    static RollStarter instance;

    [SerializeField] GameObject[] objectsToActivate;

    void Awake()
    {
        // Each Awake overwrites this, so the most recently woken RollStarter receives rolls.
        instance = this;
    }

    static public void RollFruit(Fruit fruit)
    {
        if (instance)
        {
            instance.RollFruitLocal(fruit);
        }
        else
        {
            Debug.LogError("No Roll Starter set up in this scene!");
        }
    }

    void RollFruitLocal(Fruit fruit)
    {
        OrchardMenu.CloseSceneOrchardMenu();

        //activate objects first, before the cannon animation starts.
        foreach (GameObject objectToActivate in objectsToActivate)
        {
            objectToActivate.SetActive(true);
        }

        PlayerCharacter.EquipNewFruit(fruit);

        TimescaleManager.UnPause();
        CannonVisuals.PlayShootAnimation(ProgressToRollScene);
    }

    void ProgressToRollScene()
    {
        SceneHandler.LoadScene(rollSceneName);
    }
}
