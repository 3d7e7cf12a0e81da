/*
 * Holds instances of one prefab, built in advance under this transform in Awake, and hands out the
 * first instance that is not active in the hierarchy. A caller owns an object while it stays
 * active. Deactivating the object returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    public int pooledAmount = 20;
    public GameObject pooledObject;
    public bool canGrow;

    private List<GameObject> pooledObjects;

    public void Awake()
    {
        pooledObjects = new List<GameObject>();
        // Builds pooledAmount instances; with zero, the list starts empty and only a growable pool
        // can supply objects.
        for (int i = 0; i < pooledAmount; i++)
        {
            GameObject pooledObj = Instantiate(pooledObject, transform);
            pooledObj.SetActive(false);
            pooledObjects.Add(pooledObj);
        }
    }

    public GameObject GetObject()
    {
        for (int i = 0; i < pooledObjects.Count; i++)
            if (!pooledObjects[i].activeInHierarchy)
                return pooledObjects[i];

        // When every instance is in use, a growable pool adds one more. Otherwise the caller gets
        // null.
        if (canGrow)
        {
            GameObject pooledObj = Instantiate(pooledObject, transform);
            pooledObj.SetActive(false);
            pooledObjects.Add(pooledObj);
            return pooledObj;
        }
        else
            return null;
    }
}
