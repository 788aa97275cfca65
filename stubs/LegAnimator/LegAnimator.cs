// Stands in for the third-party procedural locomotion package (leg controller and leg animator),
// none of which the project holds. Only what the game's code uses is here.
using UnityEngine;

/// <summary>
/// Adds the walk animation states to the object's Animation: "LocomotionSystem" (the weight of the
/// whole walk system) and one looping state per motion group of the LegController. Once
/// startAutomatically is set they play. As the character moves over the ground each leg takes a
/// step in turn, counted in legStates[leg].stepNr; a full cycle (every leg stepping once) covers
/// three quarters of the character's height.
/// </summary>
public class LegAnimator : MonoBehaviour
{
	public bool startAutomatically = false;

	[System.NonSerialized]
	public LegState[] legStates = new LegState[0];

	public LegInfo[] legs
	{
		get { return (legC != null && legC.legs != null) ? legC.legs : new LegInfo[0]; }
	}

	private LegController legC;
	private Animation anim;
	private CharacterController controller;
	private Transform t;
	private bool statesMade;
	private bool playing;
	private Vector3 lastPosition;
	private float cycle;
	private float walked;

	public void Awake()
	{
		Setup();
	}

	public void Start()
	{
		Setup();
	}

	private void Setup()
	{
		t = transform;
		if (legC == null)
		{
			legC = GetComponent<LegController>();
		}
		if (controller == null)
		{
			controller = GetComponent<CharacterController>();
		}
		if (anim == null)
		{
			anim = GetComponent<Animation>();
		}
		if (legStates.Length != legs.Length)
		{
			legStates = new LegState[legs.Length];
			for (int i = 0; i < legStates.Length; i++)
			{
				legStates[i] = new LegState();
			}
		}
		lastPosition = t.position;
		if (!statesMade && anim != null)
		{
			MakeState("LocomotionSystem");
			if (legC != null && legC.motionGroups != null)
			{
				for (int i = 0; i < legC.motionGroups.Length; i++)
				{
					MakeState(legC.motionGroups[i]);
				}
			}
			statesMade = true;
		}
	}

	private void MakeState(string stateName)
	{
		if (string.IsNullOrEmpty(stateName) || anim[stateName] != null)
		{
			return;
		}
		AnimationClip clip = new AnimationClip();
		clip.name = stateName;
		anim.AddClip(clip, stateName);
		anim[stateName].wrapMode = WrapMode.Loop;
	}

	public void Update()
	{
		if (startAutomatically && !playing && anim != null)
		{
			playing = true;
			// The first motion group plays; the master state runs beside it at full weight.
			if (legC != null && legC.motionGroups != null && legC.motionGroups.Length > 0 && anim[legC.motionGroups[0]] != null)
			{
				anim.Play(legC.motionGroups[0]);
			}
			anim.Blend("LocomotionSystem", 1f, 0f);
		}
	}

	public void LateUpdate()
	{
		Vector3 position = t.position;
		Vector3 moved = position - lastPosition;
		lastPosition = position;
		moved.y = 0;

		int n = legStates.Length;
		if (n == 0 || Time.deltaTime <= 0)
		{
			return;
		}
		if (cycle <= 0)
		{
			cycle = (controller != null && controller.height > 0) ? controller.height * 0.75f * t.lossyScale.y : 1.5f;
		}

		float distance = moved.magnitude;
		// Steps are taken on the ground only, and a jump of more than half a cycle in one
		// frame (a teleport, a respawn) is no walking.
		bool onGround = controller == null || controller.isGrounded;
		if (!onGround || distance <= 0 || distance > cycle * 0.5f)
		{
			return;
		}

		// The legs take turns: leg i steps each time the walked distance passes
		// (k + (i + 1) / n) cycles, leg 0 first. At most one step per leg per frame, so none
		// is skipped.
		float before = walked / cycle;
		walked += distance;
		float after = walked / cycle;
		for (int i = 0; i < n; i++)
		{
			float offset = (i + 1f) / n;
			if (Mathf.Floor(after - offset) > Mathf.Floor(before - offset))
			{
				legStates[i].stepNr++;
			}
		}
	}
}
