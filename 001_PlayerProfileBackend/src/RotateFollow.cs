using UnityEngine;

/// <summary>
/// Copies the target's world rotation every frame; the target must be assigned or Update throws.
/// </summary>
public class RotateFollow : MonoBehaviour {

    public Transform targetRotation;  // Make this point to the the target
	
	// Update is called once per frame
	void Update () {
        transform.rotation = targetRotation.rotation;
    }
}
