using System;
using UnityEngine;

/// <summary>
/// A pool of cacheSize inactive copies of prefab, made once by Initialize (Spawner.Awake). Spawner
/// hands them out in turn and deactivates them again instead of destroying them.
/// </summary>
[Serializable]
public class ObjectCache
{
	public GameObject prefab;
	public int cacheSize = 10;

	private GameObject[] objects;
	private int cacheIndex = 0;

	public void Initialize()
	{
		objects = new GameObject[Mathf.Max(cacheSize, 0)];
		cacheIndex = 0;
		for (int i = 0; i < objects.Length; i++)
		{
			objects[i] = (GameObject)UnityEngine.Object.Instantiate(prefab);
			objects[i].SetActive(false);
		}
	}

	/// <summary>
	/// The next inactive copy, searching round from where the last one was taken. When every copy
	/// is in use the next one in turn is taken back from the scene and reused.
	/// </summary>
	public GameObject GetNextObjectInCache()
	{
		if (objects == null)
		{
			Initialize();
		}
		if (objects.Length == 0)
		{
			Debug.LogWarning("Object cache of " + (prefab != null ? prefab.name : "nothing") + " is empty");
			return null;
		}

		GameObject obj = null;
		for (int i = 0; i < objects.Length; i++)
		{
			obj = objects[cacheIndex];
			if (obj == null)
			{
				// A copy destroyed for real (a level load) is made again.
				obj = (GameObject)UnityEngine.Object.Instantiate(prefab);
				obj.SetActive(false);
				objects[cacheIndex] = obj;
			}
			if (!obj.activeSelf)
			{
				break;
			}
			cacheIndex = (cacheIndex + 1) % objects.Length;
		}

		if (obj.activeSelf)
		{
			Debug.LogWarning("Spawn of " + prefab.name + " exceeds the cache size of " + objects.Length + ": reusing an active object");
			Spawner.Destroy(obj);
		}

		cacheIndex = (cacheIndex + 1) % objects.Length;
		return obj;
	}
}
