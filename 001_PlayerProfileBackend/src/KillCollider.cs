using UnityEngine;

/// <summary>
/// The Standard kill collider used for area nets, and other triggers
/// </summary>
public class KillCollider : MonoBehaviour
{
    private LayerMask playerMask;

    private void Awake()
    {
        playerMask = LayerMask.GetMask("Player");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (BinaryUtility.IsLayerOn(playerMask, other.gameObject.layer))
        {
            PlayerCharacter.KillCharacter();
        }
    }
}
