/*
 * Plays the assigned clip when a collider with a Player component enters the trigger, unless the
 * clip is already playing. With oneTimeUse, only the first Player entry counts, even if the clip
 * was playing at that moment.
 */
using UnityEngine;

[AddComponentMenu ("Shooter Engine/Audio/Triggered Sound")]
[RequireComponent (typeof (AudioSource))]

[System.Serializable]
public class TriggeredSound : MonoBehaviour
{
	public AudioClip sound;
	public bool oneTimeUse=true;
	private bool used;

	public void OnTriggerEnter ( Collider col )
	{
		Player player = col.GetComponent(typeof(Player)) as Player;
		if(used || player == null) return;
		if(sound && !GetComponent<AudioSource>().isPlaying)
		{
			GetComponent<AudioSource>().clip=sound;
			GetComponent<AudioSource>().Play();
		}
		if(oneTimeUse) used=true;
	}
}
