/*
 * Keeps four lists of GameObjects, one per ObjectType, and fills each with inactive copies of its
 * prefabs in Start. A request for a named object first reuses an inactive pooled object with that
 * exact name. Otherwise it instantiates the matching prefab and adds the new object to the pool.
 * Objects handed out are parented under this manager. DestroyPooledObject deactivates one object
 * and unparents it, and ResetAllPooledObjects does the same for every child. The lists are created
 * in Start, so requests made before Start runs find them null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PoolingManagerScript : SingletonNode<PoolingManagerScript>
{
    public enum ObjectType
    {
        FOLLOWER_OBJECT,
        ENEMY_OBJECT,
        EFFECT_OBJECT,
        ITEM_OBJECT,
    }

    public GameObject[] followerPrefabs;
    /// <summary>
    /// Each pool size is the number of copies per prefab, not a total. A pool starts with size
    /// multiplied by prefab count objects.
    /// </summary>
    public int followerPoolSize;
    public GameObject[] enemyPrefabs;
    public int enemyPoolSize;
    public GameObject[] effectPrefabs;
    public int effectPoolSize;
    public GameObject[] itemPrefabs;
    public int itemPoolSize;

    /// <summary>
    /// This field hides the inherited Component.transform; it is assigned in Start and used for all
    /// parenting here.
    /// </summary>
    private Transform transform;
    private List<GameObject> followerPool;
    private List<GameObject> enemyPool;
    private List<GameObject> effectPool;
    private List<GameObject> itemPool;

    // Use this for initialization
    void Start()
    {
        transform = GetComponent<Transform>();
        followerPool = new List<GameObject>();
        enemyPool = new List<GameObject>();
        effectPool = new List<GameObject>();
        itemPool = new List<GameObject>();

        // For example, a followerPoolSize of 3 with 2 follower prefabs pre-creates 6 inactive
        // followers.
        InitializePools();
    }

    public GameObject InstantiatePooledObject(string objectName, ObjectType objectType, Vector3 objectPosition)
    {
        List<GameObject> poolList;
        switch (objectType)
        {
            case ObjectType.FOLLOWER_OBJECT:
                poolList = followerPool;
                break;
            case ObjectType.ENEMY_OBJECT:
                poolList = enemyPool;
                break;
            case ObjectType.EFFECT_OBJECT:
                poolList = effectPool;
                break;

            case ObjectType.ITEM_OBJECT:
                poolList = itemPool;
                break;
            default:
                Debug.Log("Unidentified pooled object type.");
                return null;
        }

        // Only inactive objects whose name equals objectName qualify. Names were set to the prefab
        // name when each object was created, so the engine's "(Clone)" suffix does not block the
        // match.
        GameObject gObject = poolList.Find(x => (x.activeInHierarchy == false && x.name.Equals(objectName)));
        if (gObject != null)
        {
            // The position is set before SetActive, so anything that runs on enable already sees
            // the new position.
            gObject.transform.position = objectPosition;
            gObject.SetActive(true);
        }
        else
        {
            // The pool grows by one; the new object stays in its list and can be reused after it
            // is deactivated.
            gObject = CreateNewObjectInstance(objectName, objectType, objectPosition);
            if (gObject == null)
            {
                Debug.Log("Couldn't find prefab" + objectName + " of type " + objectType);
                return null;
            }
        }

        // Parenting under the manager is what lets ResetAllPooledObjects find the object later.
        gObject.transform.parent = transform;
        return gObject;
    }

    public void DestroyPooledObject(GameObject gameObject)
    {
        // The object stays in its pool list, so the next request for the same name can reuse it.
        gameObject.SetActive(false);
        gameObject.transform.parent = null;
    }

    public void ResetAllPooledObjects()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            // Children are deactivated first and then detached in one call. Objects already
            // returned are no longer children, so they are not touched.
            transform.GetChild(i).gameObject.SetActive(false);
        }
        transform.DetachChildren();
    }

    private void InitializePools()
    {
        for (int j = 0; j < followerPoolSize; j++)
        {
            for (int i = 0; i < followerPrefabs.Length; ++i)
            {
                // Pre-created objects start at the origin, inactive and unparented.
                GameObject obj = Instantiate(followerPrefabs[i], Vector3.zero, Quaternion.identity) as GameObject;
                obj.name = followerPrefabs[i].name;
                obj.SetActive(false);
                followerPool.Add(obj);
            }
        }

        for (int j = 0; j < enemyPoolSize; j++)
        {
            for (int i = 0; i < enemyPrefabs.Length; ++i)
            {
                GameObject obj = Instantiate(enemyPrefabs[i], Vector3.zero, Quaternion.identity) as GameObject;
                obj.name = enemyPrefabs[i].name;
                obj.SetActive(false);
                enemyPool.Add(obj);
            }
        }

        for (int j = 0; j < effectPoolSize; j++)
        {
            for (int i = 0; i < effectPrefabs.Length; ++i)
            {
                GameObject obj = Instantiate(effectPrefabs[i], Vector3.zero, Quaternion.identity) as GameObject;
                obj.name = effectPrefabs[i].name;
                obj.SetActive(false);
                effectPool.Add(obj);
            }
        }
        for (int j = 0; j < itemPoolSize; j++)
        {
            for (int i = 0; i < itemPrefabs.Length; ++i)
            {
                GameObject obj = Instantiate(itemPrefabs[i], Vector3.zero, Quaternion.identity) as GameObject;
                obj.name = itemPrefabs[i].name;
                obj.SetActive(false);
                itemPool.Add(obj);
            }
        }
    }

    private GameObject CreateNewObjectInstance(string objectName, ObjectType objectType, Vector3 objectPosition)
    {
        GameObject[] prefabList;
        List<GameObject> poolList;
        switch (objectType)
        {
            case ObjectType.FOLLOWER_OBJECT:
                prefabList = followerPrefabs;
                poolList = followerPool;
                break;
            case ObjectType.ENEMY_OBJECT:
                prefabList = enemyPrefabs;
                poolList = enemyPool;
                break;
            case ObjectType.EFFECT_OBJECT:
                prefabList = effectPrefabs;
                poolList = effectPool;
                break;
            case ObjectType.ITEM_OBJECT:
                prefabList = itemPrefabs;
                poolList = itemPool;
                break;
            default:
                Debug.Log("Unidentified pooled object type.");
                return null;
        }
        for (int i = 0; i < prefabList.Length; ++i)
        {
            // The first prefab with an exactly matching name is used; if none matches, null goes
            // back to the caller, which logs it.
            if (objectName.Equals(prefabList[i].name))
            {
                GameObject newObject = Instantiate(prefabList[i], objectPosition, Quaternion.identity) as GameObject;
                newObject.name = prefabList[i].name;
                poolList.Add(newObject);
                return newObject;
            }
        }
        return null;
    }
}
