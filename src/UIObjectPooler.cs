/*
 Object pooler to optimize performance of the UI pool.
 */

using System.Collections.Generic;
using UnityEngine;

public class UIObjectPooler : MonoBehaviour
{
    public static UIObjectPooler Instance;
    public List<GameObject> pooledObjects;
    public List<ObjectPoolItem> itemsToPool;
    public Canvas mainCanvas;

    void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        pooledObjects = new List<GameObject>();
        for (int i = 0; i < itemsToPool.Count; i++)
        {
            for (int j = 0; j < itemsToPool[i].amountToPool; j++)
            {
                GameObject obj = Instantiate(itemsToPool[i].objectToPool);
                obj.transform.SetParent(mainCanvas.transform);
                obj.SetActive(false);
                pooledObjects.Add(obj);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    // Return the next Pool object from this script
    public GameObject GetPooledObject(string tag)
    {
        // look for the first instance of an inactive object with the specified tag
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            if (!pooledObjects[i].activeInHierarchy && pooledObjects[i].tag == tag)
            {
                return pooledObjects[i];
            }
        }

        // expand the pool if the object with the specified tag is available
        for (int i = 0; i < itemsToPool.Count; i++)
        {
            if (itemsToPool[i].objectToPool.tag == tag)
            {
                if (itemsToPool[i].shouldExpand)
                {
                    GameObject obj = Instantiate(itemsToPool[i].objectToPool);
                    obj.transform.SetParent(mainCanvas.transform);
                    obj.SetActive(false);
                    pooledObjects.Add(obj);
                    return obj;
                }
            }
        }

        return null;
    }
}
