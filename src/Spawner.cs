/*
 * Pools prefab instances. Awake initializes each ObjectCache and publishes the component as a
 * static singleton. Spawn reuses a cached instance when the prefab matches a cache, and otherwise
 * instantiates a new one. Destroy deactivates objects that came from a cache and truly destroys
 * everything else.
 */
using UnityScript.Lang;

[System.Serializable]
public class Spawner : UnityEngine.MonoBehaviour
{
    [System.NonSerialized]
    public static Spawner spawner;
    public ObjectCache[] caches;
    public System.Collections.Hashtable activeCachedObjects;

    public virtual void Awake()
    {
        Spawner.spawner = this;
        var cacheSize = 0;
        var i = 0;
        for (; i < UnityScript.Lang.Extensions.get_length(caches); i += 1)
        {
            caches[i].Initialize();
            cacheSize += caches[i].cacheSize;
        }
        // Capacity is the total of all cache sizes, so the table holds every pooled object without
        // growing.
        activeCachedObjects = new System.Collections.Hashtable(cacheSize);
    }

    public static UnityEngine.GameObject Spawn(UnityEngine.GameObject prefab, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)
    {
        ObjectCache objCache = null;
        if ((bool)Spawner.spawner)
        {
            var i = 0;
            for (; i < UnityScript.Lang.Extensions.get_length(Spawner.spawner.caches); i += 1)
            {
                // The loop does not stop at the first match, so when several caches share a
                // prefab, the last one is used.
                if (Spawner.spawner.caches[i].prefab == prefab)
                {
                    objCache = Spawner.spawner.caches[i];
                }
            }
        }
        if (objCache == null)
        {
            // Without a singleton or a matching cache, this falls back to a normal instantiation.
            return UnityEngine.Object.Instantiate(prefab, position, rotation) as UnityEngine.GameObject;
        }
        UnityEngine.GameObject cachedObject = objCache.GetNextObjectInCache();
        cachedObject.transform.position = position;
        cachedObject.transform.rotation = rotation;
        cachedObject.SetActive(true);
        Spawner.spawner.activeCachedObjects[cachedObject] = true;
        return cachedObject;
    }

    public static void Destroy(UnityEngine.GameObject objectToDestroy)
    {
        // Contains checks only for the key, so an object stays recognized as pooled after its
        // entry is set to false, and later Destroy calls deactivate it again instead of destroying
        // it.
        if ((bool)Spawner.spawner && Spawner.spawner.activeCachedObjects.Contains(objectToDestroy))
        {
            objectToDestroy.SetActive(false);
            Spawner.spawner.activeCachedObjects[objectToDestroy] = false;
        }
        else
        {
            UnityEngine.Object.Destroy(objectToDestroy);
        }
    }

    public virtual void Main()
    {
    }
}
