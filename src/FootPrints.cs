/*
 * Plays footstep sounds picked by the surface under the character and, for a limited number of
 * steps, spawns blood or water footprint decals under each foot. When alternative is false, sounds
 * play on each OnFootStrike message. When alternative is true, Update plays them whenever
 * la.legStates reports a new stepNr for a leg, and Update is also where footprints are spawned in
 * either mode. PrintsTrigger arms footprints: it sets the per-foot counts, syncs the step counters
 * and raises the blood or water flag. FootPrint then counts steps down and lowers the flag once
 * both feet reach zero. Update relies on the controller cached in Start.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/FootPrints")]
public class FootPrints : MonoBehaviour
{
	public virtual void OnEnable()
	{
		if (alternative)
		{
			StartCoroutine(PrintsTrigger("sounds"));
		}
	}

	public virtual void Start()
	{
		controller = GetComponent<CharacterController>();
		lc = GetComponent<LegController>();
		la = GetComponent<LegAnimator>();
		if (lc != null)
		{
			// Only the first two legs are used: leg 0 gives the left ankle and leg 1 the right;
			// any further legs are ignored.
			for (int i = 0; i < lc.legs.Length; i++)
			{
				if (i == 0)
				{
					leftFoot = lc.legs[i].ankle;
				}
				if (i == 1)
				{
					rightFoot = lc.legs[i].ankle;
				}
			}
		}
	}

	public virtual void Update()
	{
		velocityMagnitude = controller.velocity.magnitude;
		int i;
		if (la == null)
		{
			return;
		}
		for (i = 0; i < la.legs.Length; i++)
		{
			if (i == 0)
			{
				// Each counter trails stepNr by one, so a step fires once when stepNr advances,
				// and the increment below rearms the check for the next step.
				if (stepNrL == la.legStates[i].stepNr - 1)
				{
					if (alternative)
					{
						PlaySounds();
					}
					if (numberL > 0)
					{
						FootPrint(leftFoot);
					}
					stepNrL++;
				}
			}
			if (i == 1)
			{
				if (stepNrR == la.legStates[i].stepNr - 1)
				{
					if (alternative)
					{
						PlaySounds();
					}
					if (numberR > 0)
					{
						FootPrint(rightFoot);
					}
					stepNrR++;
				}
			}
		}
	}

	public virtual void OnFootStrike()
	{
		if (!alternative)
		{
			PlaySounds();
		}
	}

	public virtual void PlaySounds()
	{
		if (velocityMagnitude < 0.01f)
		{
			return;
		}
		// Louder at higher speed: a speed of 2 gives 0.1 + 0.6 = 0.7, while a speed of 4 gives
		// 1.3, which is clamped to 1.
		footVol = Mathf.Clamp01(0.1f + velocityMagnitude * 0.3f);
		if (footAudioSource != null && !inWater && !underWater)
		{
			footAudioSource.PlayOneShot(GetAudio(), footVol);
		}
		if (runAudioSource != null)
		{
			if (runSounds.Length != 0 && !(velocityMagnitude < minRunSpeed))
			{
				if (!underWater)
				{
					runAudioSource.PlayOneShot(runSounds[UnityEngine.Random.Range(0, runSounds.Length)], runAudioSource.volume);
				}
			}
		}
	}

	public virtual AudioClip GetAudio()
	{
		AudioClip audioClip = null;
		RaycastHit hitInfo = default(RaycastHit);
		// The ray starts 0.5 units above the pivot, points straight down, has no length limit and
		// only hits soundLayers; on a miss, cTag keeps the last surface found.
		int groundHit = (Physics.Raycast(transform.position + new Vector3(0, 0.5f, 0), -Vector3.up, out hitInfo, float.PositiveInfinity, soundLayers) ? 1 : 0);
		if (groundHit != 0)
		{
			cTag = hitInfo.collider.tag;
		}
		if (metalSteps.Length != 0 && cTag == "Metal")
		{
			audioClip = metalSteps[UnityEngine.Random.Range(0, metalSteps.Length)];
		}
		else if (woodSteps.Length != 0 && cTag == "Wood")
		{
			audioClip = woodSteps[UnityEngine.Random.Range(0, woodSteps.Length)];
		}
		else if (concreteSteps.Length != 0 && cTag == "Concrete")
		{
			audioClip = concreteSteps[UnityEngine.Random.Range(0, concreteSteps.Length)];
		}
		else if (dirtSteps.Length != 0 && cTag == "Dirt")
		{
			audioClip = dirtSteps[UnityEngine.Random.Range(0, dirtSteps.Length)];
		}
		else if (dirtSteps.Length != 0 && cTag == "Sand")
		{
			audioClip = dirtSteps[UnityEngine.Random.Range(0, dirtSteps.Length)];
		}
		else if (dirtSteps.Length != 0)
		{
			audioClip = dirtSteps[UnityEngine.Random.Range(0, dirtSteps.Length)];
		}
		return audioClip;
	}

	public virtual IEnumerator PrintsTrigger(string com)
	{
		if (com == "sounds")
		{
			// In "sounds" mode this yields one frame and leaves the footprint counts untouched.
			yield return Time.timeSinceLevelLoad > 0;
		}
		else
		{
			numberL = numberOfFootprints;
			numberR = numberL;
		}
		// Resyncing with the current stepNr stops steps taken before arming from firing at once.
		if (la != null)
		{
			int leg = 0;
			while (leg < la.legs.Length)
			{
				if (leg == 0)
				{
					stepNrL = la.legStates[leg].stepNr;
				}
				if (leg == 1)
				{
					stepNrR = la.legStates[leg].stepNr;
				}
				leg++;
			}
		}
		// Any command other than "blood" or "water" clears both flags.
		blood = com == "blood";
		water = com == "water";
	}

	public virtual void FootPrint(Transform from)
	{
		// Does nothing unless footprints are armed, the character is out of water, and both
		// prefabs for the active kind are set.
		if ((!blood && !water) || inWater || underWater || (blood && (bloodFootprintL == null || bloodFootprintR == null)) || (water && (waterFootprintL == null || waterFootprintR == null)))
		{
			return;
		}
		Vector3 rayOrigin = default(Vector3);
		// Any transform other than leftFoot is treated as the right foot.
		rayOrigin = ((!(from == leftFoot)) ? (rightFoot.position + footprintROffset) : (leftFoot.position + footprintLOffset));
		RaycastHit hitInfo = default(RaycastHit);
		if (Physics.Raycast(rayOrigin, -Vector3.up, out hitInfo, distance, footprintLayers.value))
		{
			// Tilts the decal so its up axis matches the surface normal.
			Quaternion rotation = Quaternion.FromToRotation(Vector3.up, hitInfo.normal);
			Vector3 footUp = default(Vector3);
			if (from == leftFoot)
			{
				footUp = leftFoot.TransformDirection(Vector3.up);
			}
			else
			{
				footUp = rightFoot.TransformDirection(Vector3.up);
			}
			GameObject footprint = null;
			if (blood)
			{
				footprint = Spawner.Spawn((!(from == leftFoot)) ? bloodFootprintR : bloodFootprintL, hitInfo.point, rotation);
			}
			else if (water)
			{
				footprint = Spawner.Spawn((!(from == leftFoot)) ? waterFootprintR : waterFootprintL, hitInfo.point, rotation);
			}
			// Turns the decal about its own up axis by 180 minus or plus the angle to the foot's
			// up direction, depending on which side of the decal's right axis that direction lies.
			float angle = Vector3.Angle(footprint.transform.forward, footUp);
			if (!(Vector3.Dot(footprint.transform.right.normalized, footUp.normalized) >= 0f))
			{
				footprint.transform.Rotate(0, 180f - angle, 0f);
			}
			else
			{
				footprint.transform.Rotate(0, 180f + angle, 0f);
			}
		}
		// The count drops even when the ray misses the ground.
		if (from == leftFoot)
		{
			numberL--;
		}
		else
		{
			numberR--;
		}
		if (numberL <= 0 && numberR <= 0)
		{
			blood = false;
			water = false;
		}
	}

	public AudioSource footAudioSource;

	public AudioSource runAudioSource;

	/// <summary>
	/// Picks the sound trigger: step counting in Update when true, OnFootStrike when false.
	/// </summary>
	public bool alternative;

	public AudioClip[] runSounds;

	public float minRunSpeed = 2f;

	public AudioClip[] dirtSteps;

	public AudioClip[] concreteSteps;

	public AudioClip[] woodSteps;

	public AudioClip[] metalSteps;

	public LayerMask soundLayers;

	/// <summary>
	/// Footprints per foot each time PrintsTrigger arms blood or water.
	/// </summary>
	public int numberOfFootprints = 6;

	public GameObject bloodFootprintL;

	public GameObject bloodFootprintR;

	public GameObject waterFootprintL;

	public GameObject waterFootprintR;

	public Vector3 footprintLOffset = Vector3.zero;

	public Vector3 footprintROffset = Vector3.zero;

	public LayerMask footprintLayers;

	[HideInInspector]
	public bool inWater;

	[HideInInspector]
	public bool underWater;

	[HideInInspector]
	public Transform leftFoot;

	[HideInInspector]
	public Transform rightFoot;

	private CharacterController controller;

	private LegController lc;

	private LegAnimator la;

	private float velocityMagnitude;

	/// <summary>
	/// Longest drop, in units, from a foot to a surface that still gets a footprint.
	/// </summary>
	private float distance = 0.5f;

	private int numberL;

	private int numberR;

	private int stepNrL;

	private int stepNrR;

	private bool blood;

	private bool water;

	private string cTag;

	private float footVol = 1f;
}
