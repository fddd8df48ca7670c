using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out copies of one prefab and takes them back for reuse. A returned copy is only
/// deactivated, so GameObject.Find and FindGameObjectsWithTag stop seeing it until it is handed out
/// again. SimpleObjectPool to SimpleObjectPool7 share this body; the scene tells them apart by type.
/// </summary>
public abstract class SimpleObjectPoolBase : MonoBehaviour
{
    public GameObject prefab;
    // Where new copies are placed. The list pools set their list container here; the others leave
    // it empty and keep their copies under the pool object.
    public GameObject container;

    // Every copy this pool has made, in use or not.
    private readonly List<GameObject> pooledObjects = new List<GameObject>();

    /// <summary>
    /// Returns an active copy: an inactive one this pool made earlier, else a new one. A reused copy
    /// keeps its name, tag and field values from its last use.
    /// </summary>
    public GameObject GetObject()
    {
        // Copies destroyed elsewhere (cleared list buttons, reset pools) are dropped.
        pooledObjects.RemoveAll(x => x == null);

        GameObject pooledObject = pooledObjects.Find(x => !x.activeSelf);
        if (pooledObject == null)
        {
            Transform parent = container != null ? container.transform : transform;
            pooledObject = Instantiate(prefab, parent);
            pooledObjects.Add(pooledObject);
        }

        pooledObject.SetActive(true);
        return pooledObject;
    }

    /// <summary>
    /// Deactivates the copy for reuse. A copy made by another pool is only deactivated and goes
    /// back to the pool that made it.
    /// </summary>
    public void ReturnObject(GameObject pooledObject)
    {
        pooledObject.SetActive(false);
    }
}
