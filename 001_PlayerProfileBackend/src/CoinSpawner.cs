/*
 * Places coins evenly along its own waypoint path, once, when the player comes near. Start fetches
 * a pool for the configured prefab, Update checks the player's distance each frame, and SpawnCoins
 * takes pooled coins and sets them on the path; the spawned flag stops any repeat.
 */
using UnityEngine;

public class CoinSpawner : WaypointPath
{
    const float DISTANCE_TO_SPAWN = 100f;

    [SerializeField]
    private CoinSpawnConfig spawnConfig;

    private ObjectPool coinPool;

    private bool spawned = false;
    private void Start()
    {
        if(spawnConfig == null)
        {
            Debug.LogError("NO COIN SPAWN CONFIG ON " + gameObject.name + " OF " + transform.root.name);
        }
        coinPool = ObjectPool.GetObjectPool(spawnConfig.coinPrefab, spawnConfig.poolSize);
    }

    void Update()
    {
        if(!spawned)
        {
            if(GetWaypoint(0) == null)
            {
                return;
            }
            if(PlayerCharacter.IsThereAPlayer())
            {
                // Measured on z only: with the first waypoint at z 250 and the player at z 160, 90
                // is under 100 and coins spawn; the test also holds once the player is past.
                if(GetWaypoint(0).position.z - PlayerCharacter.GetPlayerPosition().z < DISTANCE_TO_SPAWN)
                {
                    SpawnCoins();
                }
            }
        }
    }


    public void SpawnCoins()
    {
        spawned = true;
        float length = GetPathLength();

        // The cast truncates, so a 12.5 m path at density 1 gets 12 coins at fractions 0, 1/12 …
        // 11/12, and the path's end point never gets one.
        int numberToSpawn = (int)(length * spawnConfig.spawnDensity);
        for(int i = 0; i < numberToSpawn; i++)
        {
            float pathPercent = ((float)i) / numberToSpawn;
            Vector3 spawnPosition = GetPointAtPathPercentage(pathPercent);
            GameObject coin = coinPool.GetObject();
            coin.transform.position = spawnPosition;
            PickUpAnimator animator = coin.GetComponent<PickUpAnimator>();
            if(animator)
            {
                animator.SetNewPosition(spawnPosition);
            }
        }
    }
}
