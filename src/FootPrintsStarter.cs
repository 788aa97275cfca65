/*
 * When a collider carrying FootPrints leaves this trigger, and water effects are enabled, this
 * starts that character's PrintsTrigger coroutine. It passes "blood" or "water" according to
 * footprintsType.
 */
using System;
using UnityEngine;

// Adds script functions to enable foot print effects when walking in liquids.
[Serializable]
[AddComponentMenu("Shooter Engine/Misc/FootPrints Starter")]
public class FootPrintsStarter : MonoBehaviour
{
    public FootprintsType footprintsType = FootprintsType.Blood;

    public virtual bool StartFootPrints(FootPrints character)
    {
        // Types other than Blood and Water start nothing, yet the method still returns true.
        switch (footprintsType)
        {
            case FootprintsType.Blood:
                // The coroutine runs on this starter, not on the character.
                StartCoroutine(character.PrintsTrigger("blood"));
                break;


            case FootprintsType.Water:
                StartCoroutine(character.PrintsTrigger("water"));
                break;
        }

        return true;
    }


    public virtual void OnTriggerExit(Collider col)
    {
        if (!GameStatus.enableWaterEffects) { return; }

        FootPrints fp = col.GetComponent<FootPrints>();

        if ((fp != null) && StartFootPrints(fp)) { }
    }
}
