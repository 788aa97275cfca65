/*
 * In Awake, collects every LevelOfDetail and RandomTree component on this object and its children,
 * inactive ones included, and sets each one's activeDistance to newDistance.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Change LOD Distance")]
public class ChangeLODDistance : MonoBehaviour
{

    public float newDistance = 500.0f;

    LevelOfDetail[] lods;
    RandomTree[] trees;

    public virtual void Awake()
    {
        lods = gameObject.GetComponentsInChildren<LevelOfDetail>(true);
        trees = gameObject.GetComponentsInChildren<RandomTree>(true);
        ChangeLOD();
    }

    /// <summary>
    /// Works only on the components cached in Awake, so call it again after changing newDistance;
    /// children added later are not reached.
    /// </summary>
    public virtual void ChangeLOD()
    {
        for (int i = 0; i < lods.Length; i++)
        {
            lods[i].activeDistance = newDistance;
        }
        for (int i = 0; i < trees.Length; i++)
        {
            trees[i].activeDistance = newDistance;
        }
    }
}
