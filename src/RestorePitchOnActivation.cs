/*
 * Sets the pitch of this object's AudioSource, if it has one, back to 1 whenever it is enabled.
 */
using UnityEngine;

[AddComponentMenu ("Shooter Engine/Audio/Restore Pitch On Activation")]

[System.Serializable]
public class RestorePitchOnActivation : MonoBehaviour
{	
	public void OnEnable ()
	{
		AudioSource au=GetComponent(typeof(AudioSource)) as AudioSource;
		if(au!=null) au.pitch=1;
	}
}
