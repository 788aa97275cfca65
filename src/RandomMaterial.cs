/*
 * In Awake, picks one entry of materials at random and assigns it to this object's Renderer or
 * Projector, as materialType selects. An empty array leaves the current material.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Random Material")]

public class RandomMaterial : MonoBehaviour
{
    public MaterialType materialType = MaterialType.RendererMaterial;
    public Material[] materials;

    public virtual void Awake()
    {
        if (materials.Length == 0) {
            return;
        }
        switch (materialType) {
            case MaterialType.RendererMaterial:
                // Integer Random.Range excludes its upper bound, so any index from 0 to Length - 1
                // can be chosen.
                GetComponent<Renderer>().material = materials[Random.Range(0, materials.Length)];
                break;
            case MaterialType.ProjectorMaterial:
                GetComponent<Projector>().material = materials[Random.Range(0, materials.Length)];
                break;
        }
    }

}
