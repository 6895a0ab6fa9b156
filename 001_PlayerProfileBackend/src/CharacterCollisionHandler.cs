/*
 * Routes a character's physics contacts to the right handler. Solid collisions with anything
 * outside the Player layer are forwarded through OnCollidedWithLevel. Trigger entries with
 * Obstacle-layer colliders call ObstacleHit on their Obstacle component, passing the inverse of
 * resistObstacles, which the two public switches set.
 */
using UnityEngine;

public class CharacterCollisionHandler : MonoBehaviour
{
    public delegate void CollisionAction(Collision collision);
    public event CollisionAction OnCollidedWithLevel;

    private LayerMask obstacleMask;
    private LayerMask notLevelMask;

    private bool resistObstacles = false;

    void Awake()
    {
        obstacleMask = LayerMask.GetMask("Obstacle");
        notLevelMask = LayerMask.GetMask("Player");
    }

    void OnCollisionEnter(Collision other)
    {
        if (OnCollidedWithLevel != null)
        {
            // The check runs only when the event has subscribers, and contacts with Player-layer
            // objects never reach listeners.
            if (!BinaryUtility.IsLayerOn(notLevelMask, other.gameObject.layer))
            {
                OnCollidedWithLevel(other);
            }
        }
    }

    public void TurnOnResistObstacles()
    {
        resistObstacles = true;
    }

    public void TurnOffResistObstacles()
    {
        resistObstacles = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (BinaryUtility.IsLayerOn(obstacleMask, other.gameObject.layer))
        {
            var obstacle = other.GetComponent<Obstacle>();
            if (obstacle)
            {
                obstacle.ObstacleHit(gameObject, !resistObstacles);
            }
        }
    }

    /// <summary>
    /// Adds at most one handler, so repeated calls keep the existing component.
    /// </summary>
    public static void AddCollisionHandlerIfThereIsntOne(GameObject target)
    {
        if (!target.GetComponent<CharacterCollisionHandler>())
        {
            target.AddComponent<CharacterCollisionHandler>();
        }
    }
}
