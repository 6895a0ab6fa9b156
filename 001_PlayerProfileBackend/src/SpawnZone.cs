/*
 * Scatters pooled objects over a rectangle set by the zone's x and z scale. It walks a grid of
 * objectPadding-wide cells and rolls density for each cell. Each hit cell gets a jittered point
 * that is raycast down onto ground. Chunk zones are driven through IChunkPopulator:
 * PopulationStart sets up, PopulationUpdate does one cell and PopulationComplete finishes the
 * rest. Other zones fill completely in Start, unless ConfirmPopulatorOnChunk runs first. Placed
 * objects are deactivated when the zone is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnZone : MonoBehaviour, IChunkPopulator
{
    static int count = 0;

    [SerializeField]
    SpawnZoneConfigData spawnConfig;
    int xUnits;
    int yUnits;

    int xIndex;
    int yIndex;
    bool isComplete = false;
    bool isStarted = false;
    bool isOnChunk = false;

    ObjectPool pool;
    GameObject objectToSpawn;

    List<GameObject> objectsSpawned = new List<GameObject>();
    
    void Awake()
    {
        // Until PopulationStart picks the biome's obstacle prefab, the config's fallback object is
        // used.
        if (objectToSpawn == null)
        {
            objectToSpawn = spawnConfig.fallbackObject;
        }
    }
    
    void Start()
    {
        if (!isOnChunk)
        {
            SpawnAllObjects();
        }
    }
    
    void OnDestroy()
    {
        // This walks backwards and skips destroyed entries, deactivating objects rather than
        // destroying them, since they came from the pool.
        for (int index = objectsSpawned.Count - 1; index >= 0; index--)
        {
            if (objectsSpawned[index] != null)
            {
                objectsSpawned[index].SetActive(false);
            }
        }

        objectsSpawned.Clear();
    }
    
    public void ConfirmPopulatorOnChunk()
    {
        isOnChunk = true;
    }
    
    public void PopulationStart(BiomeDefinition biome)
    {
        // The prefab is replaced on every call, but the pool is fetched only at the first start,
        // so later calls do not change which pool is used.
        objectToSpawn = biome.GetArtKit().GetObstaclePrefab().gameObject;

        if (!isStarted)
        {
            SpawnObjectsStart();
        }
    }

    public void PopulationUpdate()
    {
        if (!isComplete)
        {
            SpawnObjectsStep();
        }
    }
    
    public void PopulationComplete()
    {
        SpawnAllObjects();
    }


    void SpawnObjectsStart()
    {
        if (pool == null)
        {
            pool = ObjectPool.GetObjectPool(objectToSpawn, spawnConfig.poolSize);
        }

        // Grid size comes from the zone's scale: x scale 10 with padding 2 gives 5 columns. Rows
        // use z scale because the zone lies flat.
        xUnits = Mathf.FloorToInt(transform.localScale.x / spawnConfig.objectPadding);
        yUnits = Mathf.FloorToInt(transform.localScale.z / spawnConfig.objectPadding);

        xIndex = 0;
        yIndex = 0;

        isStarted = true;
    }
    
    void SpawnObjectsStep()
    {
        if (isComplete)
        {
            return;
        }

        // Normalised row position in 0..1. It reaches 1 at yIndex == yUnits, the last row visited.
        float yPos = (float)yIndex / yUnits;

        // Column position with jitter of up to one cell. Example: xUnits 5, xIndex 2, random 0.5
        // gives (2 + 0.5) / 5 = 0.5.
        float xPos = xIndex;
        xPos += Random.value;
        xPos /= xUnits;

        if (Random.value <= spawnConfig.density)
        {
            // Maps 0..1 to -0.5..0.5 in local space, which TransformPoint turns into the zone's
            // world rectangle, the unit square drawn by the gizmo.
            Vector3 randomOffset = new Vector3(Mathf.Lerp(-.5f, .5f, xPos), 0, Mathf.Lerp(-.5f, .5f, yPos));

            randomOffset = transform.TransformPoint(randomOffset);
            SpawnObjectOnGround(randomOffset, spawnConfig.fallbackObject);
        }

        // Columns run 0..xUnits - 1 and rows 0..yUnits inclusive. With zero units every position
        // divides by zero.
        if (xIndex >= xUnits - 1 && yIndex >= yUnits)
        {
            isComplete = true;
        }
        else if (yIndex >= yUnits)
        {
            // Once a column has visited its last row, the walk moves to the next column at row 0;
            // otherwise it steps to the next row.
            xIndex += 1;
            yIndex = 0;
        }
        else
        {
            yIndex += 1;
        }
    }
    
    public void SpawnAllObjects()
    {
        if (!isComplete)
        {
            if (!isStarted)
            {
                SpawnObjectsStart();
            }

            // This runs every remaining cell in one frame: padding 1 on a 20 by 20 zone gives 21
            // rows times 20 columns, or 420 cells.
            while(!isComplete)
            {
                SpawnObjectsStep();
            }
        }
    }
    
    void SpawnObjectOnGround(Vector3 targetPosition, GameObject targetToSpawn)
    {
        count++;
        // This casts 5 units down against groundCheckMask, and a cell with no ground in reach gets
        // nothing and takes nothing from the pool.
        if (Physics.Raycast(targetPosition, Vector3.down, out RaycastHit hit, 5f, spawnConfig.groundCheckMask))
        {
            Quaternion baseRotation = transform.rotation;
            // Adds a random tilt of up to plus or minus randomRotation degrees per axis, applied
            // after the zone's own rotation.
            Quaternion randomRotation = Quaternion.Euler(
                Random.Range(-spawnConfig.randomRotation.x, spawnConfig.randomRotation.x),
                Random.Range(-spawnConfig.randomRotation.y, spawnConfig.randomRotation.y),
                Random.Range(-spawnConfig.randomRotation.z, spawnConfig.randomRotation.z));

            GameObject newObject = pool.GetObject();
                
            newObject.transform.SetPositionAndRotation(
                hit.point + spawnConfig.spawnOffset, 
                baseRotation * randomRotation);
            objectsSpawned.Add(newObject);
        }
    }
    
    /// <summary>
    /// Draws the zone's unit square in local space as corner spheres and an outline, then as a flat
    /// filled box using the transform as the gizmo matrix.
    /// </summary>
    void OnDrawGizmos()
    {
        if (spawnConfig == null)
        {
            return;
        }

        Gizmos.color = new Color(
            spawnConfig.debugColor.r, 
            spawnConfig.debugColor.g, 
            spawnConfig.debugColor.b);

        Gizmos.DrawWireSphere(
            transform.TransformPoint(Vector3.right * 0.5f + Vector3.forward * 0.5f),
            0.25f);

        Gizmos.DrawWireSphere(
            transform.TransformPoint(Vector3.left * 0.5f + Vector3.forward * 0.5f),
            0.25f);

        Gizmos.DrawWireSphere(
            transform.TransformPoint(Vector3.right * 0.5f + Vector3.back * 0.5f),
            0.25f);

        Gizmos.DrawWireSphere(
            transform.TransformPoint(Vector3.left * 0.5f + Vector3.back * 0.5f),
            0.25f);

        Gizmos.DrawLine(
            transform.TransformPoint(Vector3.right * 0.5f + Vector3.forward * 0.5f),
            transform.TransformPoint(Vector3.right * 0.5f + Vector3.back * 0.5f));

        Gizmos.DrawLine(
            transform.TransformPoint(Vector3.right * 0.5f + Vector3.back * 0.5f),
            transform.TransformPoint(Vector3.left * 0.5f + Vector3.back * 0.5f));

        Gizmos.DrawLine(
            transform.TransformPoint(Vector3.left * 0.5f + Vector3.back * 0.5f),
            transform.TransformPoint(Vector3.left * 0.5f + Vector3.forward * 0.5f));

        Gizmos.DrawLine(
            transform.TransformPoint(Vector3.left * 0.5f + Vector3.forward * 0.5f),
            transform.TransformPoint(Vector3.right * 0.5f + Vector3.forward * 0.5f));

        Gizmos.color = spawnConfig.debugColor;
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(Vector3.zero, new Vector3(1,0,1));
    }
}
