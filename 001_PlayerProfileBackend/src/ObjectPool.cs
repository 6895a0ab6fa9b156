/*
 * Keeps one pool per prefab, keyed by the prefab's instance id in a static dictionary, and hands
 * out pre-instantiated copies in round-robin order. GetObjectPool is the entry point: it returns
 * the registered pool or builds a new container GameObject holding the pool component and its
 * inactive copies. GetObject activates the copy at a cursor and advances the cursor, wrapping to
 * 0, so a copy is handed out again whether or not its last user is done with it. DestroyPool
 * destroys the copies, the registry entry and the container.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    #region Fields

    private static Dictionary<int, ObjectPool> poolDictionary; 

    public List<GameObject> objectArray = new List<GameObject>();

    private GameObject baseObject;

    private int poolSize;

    private int targetObjectIndex;

    /// <summary>
    /// An existing pool is returned as it is, so _poolSize only matters when a pool is built.
    /// </summary>
    public static ObjectPool GetObjectPool(GameObject _baseObject, int _poolSize)
    {
        if(poolDictionary == null)
        {
            poolDictionary = new Dictionary<int, ObjectPool>();
        }

        if (poolDictionary.ContainsKey(_baseObject.GetInstanceID()))
        {

            // A pool whose GameObject was destroyed compares equal to null under Unity's object
            // equality, so a stale entry leads to a rebuild instead of being returned.
            if(poolDictionary[_baseObject.GetInstanceID()] != null)
            {
                return poolDictionary[_baseObject.GetInstanceID()];
            }
            else
            {
                return MakeNewPool(_baseObject, _poolSize);
            }
        }
        else
        {
            return MakeNewPool(_baseObject, _poolSize);
        }
    }

    private static ObjectPool MakeNewPool(GameObject _baseObject, int _poolSize)
    {
        GameObject container = new GameObject();
        container.name = "Object Pool: " + _baseObject.name;

        ObjectPool pool = container.AddComponent<ObjectPool>();
        pool.baseObject = _baseObject;
        pool.poolSize = _poolSize;
        pool.CreateObjectPool();

        // A stale entry for the same prefab is overwritten instead of added again, because
        // Dictionary.Add throws on a duplicate key.
        if (poolDictionary.ContainsKey(_baseObject.GetInstanceID()))
        {
            poolDictionary[_baseObject.GetInstanceID()] = pool;
        }
        else
        {
            poolDictionary.Add(_baseObject.GetInstanceID(), pool);
        }

        return pool;
    }

    public void DestroyPool()
    {
        for (int i = 0; i < objectArray.Count; i++)
        {
            if(objectArray[i] != null)
            {
                Destroy(objectArray[i]);
            }
        }

        poolDictionary.Remove(baseObject.GetInstanceID());

        Destroy(gameObject);
    }

    private void CreateObjectPool()
    {
        targetObjectIndex = 0;

        objectArray = new List<GameObject>();

        for (int i = 0; i < poolSize; i++)
        {
            // Copies are parented under the pool's container and start inactive until GetObject
            // hands them out.
            objectArray.Add(GameObject.Instantiate(baseObject, transform));

            objectArray[i].SetActive(false);
        }
    }

    public GameObject GetObject()
    {
        GameObject returnObject = null;

        // An empty list is refilled to poolSize before it is indexed, and the cursor is reset to
        // 0.
        if(objectArray.Count == 0)
        {
            CreateObjectPool();
            returnObject = objectArray[targetObjectIndex];
        }
        else
        {
            returnObject = objectArray[targetObjectIndex];
        }

        // If the copy at the cursor was destroyed, a fresh unparented instance is made at y = -20
        // and returned. It isn't stored in the list, so the pool doesn't track it.
        if(returnObject == null)
        {
            returnObject = GameObject.Instantiate(baseObject, Vector3.up * -20, baseObject.transform.rotation);
            returnObject.SetActive(false);
        }

        returnObject.SetActive(true);

        // With 3 copies, the cursor hands out 0, 1, 2, 0, 1 and so on.
        targetObjectIndex++;

        if (targetObjectIndex > objectArray.Count - 1)
        {
            targetObjectIndex = 0;
        }

        return returnObject;
    }

    #endregion Fields
}
