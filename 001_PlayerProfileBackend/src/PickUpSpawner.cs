/*
 * Places one pooled pick-up at its position once the player comes within range along z, and offers
 * an editor snap to a set height above the ground.
 */
using UnityEngine;

public class PickUpSpawner : MonoBehaviour
{
    private const float DISTANCE_TO_SPAWN = 100;

    [SerializeField] private PickUpSpawnConfig pickUpConfig;
    
    private ObjectPool pickUpPool;
    /// <summary>
    /// Set when a pick-up is taken from the pool, so each spawner places at most one.
    /// </summary>
    private bool spawned = false;

    void Start()
    {
        if(pickUpConfig == null)
        {
            // The message names this object and its root, which helps locate the chunk.
            Debug.LogError("NO PICK UP SPAWN CONFIG ON "+gameObject.name + " OF " + transform.root.name);
        }
        pickUpPool = ObjectPool.GetObjectPool(pickUpConfig.GetPickUpPrefab(), pickUpConfig.GetPoolSize());
    }

    void Update()
    {
        if(!spawned && PlayerCharacter.IsThereAPlayer())
        {
            // Only the z gap is checked: a spawner at z 250 with the player at 160 gives 90, under
            // 100, so it spawns; a spawner behind the player also passes because the gap is
            // negative.
            if(transform.position.z - PlayerCharacter.GetPlayerPosition().z < DISTANCE_TO_SPAWN)
            {
                SpawnPickUp();
            }
        }
    }

    void SpawnPickUp()
    {
        spawned = true;
        GameObject spawnedPickUp = pickUpPool.GetObject();
        spawnedPickUp.transform.position = transform.position;
        PickUpAnimator animator = spawnedPickUp.GetComponent<PickUpAnimator>();
        if (animator)
        {
            // When present, the animator is also given the spawn position.
            animator.SetNewPosition(transform.position);
        }
    }

    /// <summary>
    /// The ray reaches 0.5 beyond the configured height, so a height of 1 finds ground up to 1.5
    /// below and moves the spawner exactly 1 above it; with no hit, the position is unchanged.
    /// </summary>
    public void SetHeightBasedOnGround()
    {
        if (pickUpConfig)
        {
            float rayDistance = pickUpConfig.GetDefaultHeightFromGround() + 0.5f;

            RaycastHit hit;
            if (Physics.Raycast(transform.position, Vector3.down, out hit, rayDistance))
            {
                transform.position = hit.point + (Vector3.up * pickUpConfig.GetDefaultHeightFromGround());
            }
        }
    }

    private void OnDrawGizmos()
    {
        if (pickUpConfig)
        {
            Gizmos.color = pickUpConfig.GetGizmoColor();
            Gizmos.DrawCube(transform.position, Vector3.one * 2);
        }
        else
        {
            Gizmos.color = Color.grey;
        }
    }

    /// <summary>
    /// Draws the same ray SetHeightBasedOnGround casts, with a sphere where it hits.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (pickUpConfig)
        {
            float rayDistance = pickUpConfig.GetDefaultHeightFromGround() + 0.5f;

            Gizmos.color = pickUpConfig.GetGizmoColor();
            Gizmos.DrawLine(transform.position, transform.position + (Vector3.down * rayDistance));

            RaycastHit hit;
            if (Physics.Raycast(transform.position, Vector3.down, out hit, rayDistance))
            {
                Gizmos.DrawWireSphere(hit.point, 0.5f);
            }
        }
    }
}
