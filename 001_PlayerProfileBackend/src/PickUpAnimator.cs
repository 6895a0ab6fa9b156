/*
 * Spins a pickup around one fixed axis and bobs it up and down around a remembered centre every
 * frame.
 */
using UnityEngine;

public class PickUpAnimator : MonoBehaviour {
    private enum RotationAxis { XAxis, YAxis, ZAxis }

    [SerializeField] float rotationSpeed = 2;
    [SerializeField] float bobMagnitude = 2;
    [SerializeField] float bobSpeed = 2;
    [SerializeField] RotationAxis rotationAxis;

    Vector3 startPosition;
    Vector3 rotVector; // stored on load for optimalisation.

    /// <summary>
    /// Update overwrites the position each frame, so this is the way to relocate the pickup; a call
    /// made before Start is overwritten there.
    /// </summary>
    public void SetNewPosition(Vector3 position) {
        startPosition = position;
    }

    // Use this for initialization
    void Start () {
        startPosition = transform.position;

        rotVector = Vector3.right;
        if(rotationAxis == RotationAxis.YAxis) {
            rotVector = Vector3.up;
        } else if(rotationAxis == RotationAxis.ZAxis) {
            rotVector = Vector3.forward;
        }
    }
	
	// Update is called once per frame
	void Update () {
        transform.Rotate(rotVector * rotationSpeed * Time.deltaTime);

        // The sine keeps the height within startPosition.y ± bobMagnitude, so with 2 it swings
        // from 2 below to 2 above.
        transform.position = startPosition + Vector3.up * Mathf.Sin(Time.time * bobSpeed) * bobMagnitude;
    }
}
