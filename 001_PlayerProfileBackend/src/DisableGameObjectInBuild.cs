using UnityEngine;

/// <summary>
/// Deactivates its own GameObject in Awake, each time the scene loads.
/// </summary>
public class DisableGameObjectInBuild : MonoBehaviour
{
    // Runs during initialization, before any scene objects start running
    //       their Start() methods. 
    void Awake()
    {
        // Disable gameObject
        gameObject.SetActive(false);
    }
}
