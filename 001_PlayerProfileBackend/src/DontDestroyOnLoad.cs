/*
 * When enabled, keeps its game object alive across scene loads.
 */
using UnityEngine;

public class DontDestroyOnLoad: MonoBehaviour
{
	#region UNITY_METHODS

    private void OnEnable()
    {
        DontDestroyOnLoad(gameObject);
    }

    #endregion
}
