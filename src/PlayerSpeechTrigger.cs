/*
 * Runs OnTriggerEnter as a coroutine. When a collider with PlayerSpeech enters, it waits delay
 * seconds, plays sound soundIndex, and ignores further entries until that clip ends.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Player Speech Trigger")]
public class PlayerSpeechTrigger : MonoBehaviour
{
    public int soundIndex;
    public float delay;
    public bool oneTimeUse = true;
    bool busy;
    bool used;

    public virtual System.Collections.IEnumerator OnTriggerEnter(Collider col)
    {
        if (busy || used)
        yield break;

        PlayerSpeech player = col.GetComponent<PlayerSpeech>();
        if (player == null)
            yield break;

        busy = true;
        yield return new WaitForSeconds(delay);
        player.TriggeredSound(soundIndex);
        yield return new WaitForSeconds(player.triggeredSound[soundIndex].length);
        busy = false;
        // Example: delay 2 and a 3-second clip keep the trigger busy for 5 seconds; with
        // oneTimeUse it then never fires again.
        if (oneTimeUse)
            used = true;
    }
}
