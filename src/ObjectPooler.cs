/*
 * Keeps ready-made inactive instances of configured prefabs. Start creates each item's
 * amountToPool copies. GetPooledObject returns the first inactive object with the requested tag.
 * If none is free, it instantiates one more from the first item with that tag whose shouldExpand
 * is set, and otherwise returns null. Callers activate what they receive, and deactivating an
 * object returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectPoolItem {
    public int amountToPool;
    public GameObject objectToPool;
    public bool shouldExpand;
}
public class ObjectPooler : MonoBehaviour {
    public static ObjectPooler Instance;
    public List<GameObject> pooledObjects;
    public List<ObjectPoolItem> itemsToPool;

    void Awake() {
        Instance = this;
    }

    // Use this for initialization
    void Start() {
        pooledObjects = new List<GameObject>();

        for (int i = 0; i < itemsToPool.Count; i++) {
            for (int n = 0; n < itemsToPool[i].amountToPool; n++) {
                GameObject obj = Instantiate(itemsToPool[i].objectToPool);
                obj.SetActive(false);
                pooledObjects.Add(obj);
            }
        }


    }

    // Update is called once per frame
    void Update() {

    }

    public GameObject GetPooledObject(string tag) {

        for (int i = 0; i < pooledObjects.Count; i++) {
            // An object counts as free only while it is inactive in the hierarchy.
            if (!pooledObjects[i].activeInHierarchy && pooledObjects[i].tag == tag) {
                return pooledObjects[i];
            }
        }

        for (int j = 0; j < itemsToPool.Count; j++) {
            if (itemsToPool[j].objectToPool.tag == tag && itemsToPool[j].shouldExpand) {
                GameObject obj = Instantiate(itemsToPool[j].objectToPool);
                // New instances start inactive and are added to the pool before being returned,
                // like those created at Start.
                obj.SetActive(false);
                pooledObjects.Add(obj);
                return obj;
            }
        }


        return null;

    }

}
