/*
 * Registers player characters with WindManager while they are inside this trigger and unregisters
 * them on exit.
 */
using UnityEngine;

public class WindTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (BinaryUtility.IsLayerOn(GameObjectUtilities.GetPlayerMask(), other.gameObject.layer))
        {
            RollingMovement characterMovement = other.GetComponent<RollingMovement>();
            if (characterMovement)
            {
                Vector3 directionOfWind = Vector3.left;

                // The wind blows away from the trigger's center on the x axis: a character right
                // of center is pushed right, one at or left of it is pushed left.
                if (characterMovement.transform.position.x > transform.position.x)
                {
                    directionOfWind = Vector3.right;
                }
                WindManager.TargetEnteredTrigger(characterMovement, directionOfWind, this);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (BinaryUtility.IsLayerOn(GameObjectUtilities.GetPlayerMask(), other.gameObject.layer))
        {
            RollingMovement characterMovement = other.GetComponent<RollingMovement>();
            if (characterMovement)
            {
                // WindManager drops only the entry that names this trigger.
                WindManager.TargetExitedTrigger(characterMovement, this);
            }
        }
    }
}
