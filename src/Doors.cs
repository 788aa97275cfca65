/*
 * Swings one or two door leaves about their local z axis between their starting angle and an open
 * angle. Players and AI trigger a swing by entering or leaving the trigger, as do Start in endless
 * mode and Detonate. OpenDoors and CloseDoors stop any running swing and start one RotateDoors
 * coroutine per leaf. Each coroutine interpolates over rotateTime, plays a sound and recomputes
 * closed when it ends. With affectAmbience, the door also reads and writes LevelStatus.currentDoor
 * and the sky sound script's inHouse and accessedOutside flags to switch the indoor sound effect.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Misc/Doors")]
[System.Serializable]
public class Doors : MonoBehaviour
{
	public Transform doorL;//левая дверь
	public Transform doorR;//правая дверь
	public float rotateAngle = 120.0f;//На какой угол нужно открыть двери
	public float rotateTime = 1.0f;//Время в секундах, за которое двери откроются
	public AudioClip openSound;//Звук открытия дверей
	public AudioClip closeSound;//Звук закрытия дверей
	public bool useTrigger;//Действительно если включен триггер
	public bool openInEndlessMode;

	public bool affectAmbience;

    /// <summary>
    /// Captured in Start and used as the closed angles. Opening adds rotateAngle to the left leaf
    /// and subtracts it from the right, so the leaves swing in opposite directions.
    /// </summary>
    private Vector3 origRotL = Vector3.zero;
	private Vector3 origRotR = Vector3.zero;
    /// <summary>
    /// While this is true, RotateDoors skips the animation for calls made on behalf of the player.
    /// </summary>
    private bool openedByOther;//двери открыты кем-то ранее, и нет необходимости их открывать ещё раз!
    /// <summary>
    /// Recomputed at the end of every RotateDoors run from that leaf's final z angle.
    /// </summary>
    private bool closed = true;//Открыта или закрыта дверь?

	public virtual void Start()
	{
		if (doorL != null)
		{
			origRotL = doorL.localEulerAngles;
		}

		if (doorR != null)
		{
			origRotR = doorR.localEulerAngles;
		}
		
		// Passes false for isPlayer, so with affectAmbience this opening counts as opened by
		// another.
		if (openInEndlessMode && LevelStatus.gameStatus.endless)
		{
			OpenDoors(false);
		}
	}

	public virtual void OnTriggerEnter(Collider col)
	{
        if (affectAmbience && col.GetComponent<Player>() != null)
        {
            // Runs for any player entry, even when useTrigger is false.
            LevelStatus.skySystem.soundsScript.accessedOutside = !LevelStatus.skySystem.soundsScript.inHouse;
        }
		if (!useTrigger) return;
		// && binds tighter than ||, so an AnimalAI counts only when its canOpenDoors is set.
		if (col.GetComponent<Player>() != null
			|| col.GetComponent<FriendlyAI>() != null
			|| col.GetComponent<EnemyAI>() != null
			|| col.GetComponent<AnimalAI>() != null && col.GetComponent<AnimalAI>().canOpenDoors
			)
		{
			OpenDoors(col.GetComponent<Player>() != null);
		}
	}

	public virtual void OnTriggerExit(Collider col)
	{
		if (!useTrigger) return;
		if (col.GetComponent<Player>() != null
			|| col.GetComponent<FriendlyAI>() != null
			|| col.GetComponent<EnemyAI>() != null
			|| col.GetComponent<AnimalAI>() != null && col.GetComponent<AnimalAI>().canOpenDoors
		)
		{
			CloseDoors(col.GetComponent<Player>() != null);
		}
	}

    public virtual void OpenDoors(bool isPlayer)
    {
        if (affectAmbience)
        {
            if (!isPlayer)
            {
                openedByOther = true;
            }
            else
            {
                LevelStatus.currentDoor = this;
            }
        }

        // Without the trigger, opening an open door does nothing. With the trigger, every entry
        // restarts the swing from the current angle.
        if (!useTrigger && !closed) return;

        // Stops a swing still in progress so an opening and a closing do not fight over the same
        // transform.
        StopAllCoroutines();

        if (doorL != null)
        {
            // For example, with origRotL.z at 0 and rotateAngle at 120, the left goal is 120 and
            // the right goal is -120.
            StartCoroutine(RotateDoors(doorL, origRotL.z + rotateAngle, isPlayer));
        }

        if (doorR != null)
        {
            StartCoroutine(RotateDoors(doorR, origRotR.z - rotateAngle, isPlayer));
        }
    }

	public virtual void CloseDoors(bool isPlayer)
	{
	    if (affectAmbience && LevelStatus.currentDoor == this)
	    {
	        // When the player leaves through a door an AI opened, RotateDoors will skip its
	        // ambience update. So the in-house effect is applied here, unless the player has
	        // reached the outside.
	        if (isPlayer && openedByOther)
	        {
	            if (!LevelStatus.skySystem.soundsScript.accessedOutside)
	            {
	                LevelStatus.currentDoor = null;
	                LevelStatus.skySystem.soundsScript.inHouse = true;
	                LevelStatus.skySystem.soundsScript.SetInHouseEffect();
				}
	        }
	    }

        if (!useTrigger && closed) return;

		StopAllCoroutines();

		if (doorL != null)
		{
			StartCoroutine(RotateDoors(doorL, origRotL.z, isPlayer));
		}

		if (doorR != null)
		{
			StartCoroutine(RotateDoors(doorR, origRotR.z, isPlayer));
		}
	}

    public virtual IEnumerator RotateDoors(Transform t, float goalValue, bool isPlayer)
    {
        // A player call on a door opened by another does not animate. It only reruns the closed
        // and ambience logic below.
        if (!isPlayer || !openedByOther)
        {
            float startTime = Time.time;
            float startValue = t.localEulerAngles.z;

            if (doorL != null)
            {
                doorL.GetComponent<Collider>().isTrigger = true;
            }

            if (doorR != null)
            {
                doorR.GetComponent<Collider>().isTrigger = true;
            }

            AudioSource au = GetComponent<AudioSource>();

            if (au != null)
            {
                // closed still holds the state from before this swing, so a closed door plays
                // openSound.
                au.clip = !closed ? closeSound : openSound;
                au.pitch = 1;
                au.Play();
            }

            while (Time.time < startTime + rotateTime)
            {
                // InverseLerp gives the elapsed fraction. With rotateTime 1, start 0 and goal 120,
                // after 0.5 s the angle is 60. The x and y angles are reset to the originals every
                // frame.
                t.localEulerAngles = new Vector3(t == doorL ? origRotL.x : origRotR.x, t == doorL ? origRotL.y : origRotR.y, Mathf.LerpAngle(startValue, goalValue, Mathf.InverseLerp(startTime, startTime + rotateTime, Time.time)));
                yield return null;
            }

            // Snaps to the exact goal, since the last loop frame can stop short of it.
            t.localEulerAngles = new Vector3(t == doorL ? origRotL.x : origRotR.x, t == doorL ? origRotL.y : origRotR.y, goalValue);

            if (doorL != null)
            {
                doorL.GetComponent<Collider>().isTrigger = false;
            }

            if (doorR != null)
            {
                doorR.GetComponent<Collider>().isTrigger = false;
            }
        }

        closed = t == doorL ? Mathf.Abs(t.localEulerAngles.z - origRotL.z) < 0.01f : Mathf.Abs(t.localEulerAngles.z - origRotR.z) < 0.01f;

	    if (affectAmbience && LevelStatus.currentDoor == this)
	    {
	        // Indoors when the door is closed or was opened by a non-player, and the outside has
	        // not been reached.
	        LevelStatus.skySystem.soundsScript.inHouse = (closed || !isPlayer) && !LevelStatus.skySystem.soundsScript.accessedOutside;
            LevelStatus.skySystem.soundsScript.SetInHouseEffect();
	    }

	    if (affectAmbience && closed)
	    {
	        // A closed door releases its claim on currentDoor and forgets who opened it.
	        openedByOther = false;
	        if (LevelStatus.currentDoor == this)
	        {
	            LevelStatus.currentDoor = null;
	        }
	    }
    }

    public virtual void SetOutside(bool isOutside)
    {
        LevelStatus.skySystem.soundsScript.accessedOutside = isOutside;
    }

	//Открыть или закрыть двери
	public virtual void Detonate()
	{
        if (doorL != null)
        {
            // Toggles using closed and passes false for isPlayer, so the swing always animates.
            // Unlike OpenDoors, it does not stop running coroutines first.
            StartCoroutine(RotateDoors(doorL, !closed ? origRotL.z : origRotL.z + rotateAngle, false));
        }

        if (doorR != null)
        {
            StartCoroutine(RotateDoors(doorR, !closed ? origRotR.z : origRotR.z - rotateAngle, false));
        }
	}
}
