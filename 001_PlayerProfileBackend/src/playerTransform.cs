/*
 * Each LateUpdate, moves this object to the player's position while one exists.
 */
using UnityEngine;

public class playerTransform : MonoBehaviour
{
    void LateUpdate()
    {
        if (PlayerCharacter.IsThereAPlayer()) 
        {
            Vector3 point = PlayerCharacter.GetPlayerPosition();
            transform.position = point;
        }
    }
}
