/*
 * Spawns one randomly picked entry of a GameObject-restricted drop table at the world origin,
 * unrotated.
 */
using UnityEngine;
using OddRandomDrop;

public class DropTestComponent : MonoBehaviour
{
    [RandomDropTableTypeRestriction(typeof(GameObject))]
    public RandomDropTable prefabsToSpawn;

    public void SpawnObject()
    {
        Instantiate(prefabsToSpawn.GetRandomDrop(), Vector3.zero, Quaternion.identity);
    }
}
