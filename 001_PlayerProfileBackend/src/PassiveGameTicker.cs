/*
 * Keeps one ticker per scene set. Every frame while the active scene is named "MainMenu", it asks
 * each of the player's fruit trees to check whether it should spawn fruit. A later copy removes
 * itself in Awake and leaves the first registered instance in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PassiveGameTicker : MonoBehaviour
{
    #region Static Fields

    private static PassiveGameTicker instance;

    #endregion Static Fields

    #region MonoBehaviour Methods

    private void Awake()
    {
        // A second ticker destroys its whole GameObject, or only this component if the GameObject
        // reference compares equal to null.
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
        else
        {
            instance = this;
        }
    }

    private void Update()
    {
        // The check matches the scene by its exact name, so trees tick only in that scene.
        if(SceneManager.GetActiveScene().name == "MainMenu")
        {
            CheckForTreeFruitCreation();
        }
    }

    #endregion MonoBehaviour Methods

    #region Methods

    private void CheckForTreeFruitCreation()
    {
        List<FruitTree> fruitTrees = PlayerProfileHandler.GetPlayerProfile_Trees();

        if (fruitTrees != null && fruitTrees.Count > 0)
        {
            for (int i = 0; i < fruitTrees.Count; i++)
            {
                // Null entries in the tree list are skipped.
                if (fruitTrees[i] != null)
                {
                    fruitTrees[i].CheckThenSpawnFruit();
                }
            }
        }
    }

    #endregion Methods
}
