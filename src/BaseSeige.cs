/*
 * Runs a timed siege at a base while the camera is within activeDistance. CheckLOD repeats every
 * updateInterval from a random offset and decides whether to start one. A siege moves
 * LevelStatus.aiZone to the player's seigeAiZone and shows one random object plus @object;
 * StopAttack hides them, restores currAiZone and rolls the next time. time and endTime bound a
 * window on the sky time cycle, and inside it each check starts a siege with the given
 * probability. busy marks a running siege, and entered records whether the camera was in range on
 * the previous check.
 */
using UnityEngine;

[AddComponentMenu ("Shooter Engine/ScenarioScripts/Base Seige")]
[System.Serializable]
public class BaseSeige : MonoBehaviour
{
	public int currAiZone=1;
	public float activeDistance=75f;
	public float updateInterval=1f;
	public float timeMin=0.3f;
	public float timeMax=1.5f;
	public float probability=1f;
	public float enteringProbability=0.1f;
	public float hoursActive=2f;
	public GameObject[] randomObjects;
	public GameObject @object;
	[HideInInspector]
	public float time=-1;
	private Transform t;
	private float endTime=-1f;
	private bool busy,activated,entered=true;
	
	public void Awake ()
	{
		t=transform;
		LevelStatus.baseSeige.Add(this);
	}
	
	public void OnEnable ()
	{
		StartChecking();
	}
	
	public void StartChecking()
	{
		activated=false;
		entered=true;
		float startTime=Random.Range(0,updateInterval);
		InvokeRepeating("CheckLOD",startTime,updateInterval);
	}
	
	public void CheckLOD ()
	{
		float distance = Vector3.Distance(t.position,LevelStatus.currCamera.position);
		//activation
		activated=distance < activeDistance;
		if(activated && !busy)
		{
		//setting time
			if(time < 0 || !entered) SetTime();
		//immediate check that player has seiged base
			if(LevelStatus.aiZone==LevelStatus.player.levelStateMachine.seigeAiZone || (!entered && Random.value <= Mathf.Clamp01(enteringProbability)))
			{
				StartAttack();
			}
		//waiting proper time
			else if((time < endTime && LevelStatus.skySystem.time > time && LevelStatus.skySystem.time < endTime) || (time >= endTime && (LevelStatus.skySystem.time > time || LevelStatus.skySystem.time < endTime)))
			{
			//seiging base
				if(Random.value <= Mathf.Clamp01(probability))
				{
					StartAttack();
				}
			//setting new time
				else
				{
					SetTime();
				}
			}
		}
		else if(activated && busy)
		{
			//reentering seige on alternate player
			if(LevelStatus.aiZone != LevelStatus.player.levelStateMachine.seigeAiZone)
			{
				LevelStatus.aiZone = LevelStatus.player.levelStateMachine.seigeAiZone;
				if(!entered) SendMessage("Action",SendMessageOptions.DontRequireReceiver);
			}
		}
		else if(entered && !activated && busy && LevelStatus.aiZone==LevelStatus.player.levelStateMachine.seigeAiZone)
		{
			//somehow player left the level while seiging base and need to reenter it
			LevelStatus.aiZone = currAiZone;
		}
		entered=activated;
	}
	
	public void StartAttack ()
	{
		busy=true;
		//placing player in seige zone
		if(LevelStatus.aiZone!=LevelStatus.player.levelStateMachine.seigeAiZone)
		{
			LevelStatus.aiZone=LevelStatus.player.levelStateMachine.seigeAiZone;
		}
		//activating seige randomObjects
		int randomNum=Random.Range(0,randomObjects.Length);
		for(int i=0;i<randomObjects.Length;i++)
		{
			randomObjects[i].SetActive(i==randomNum);
		}
		if(@object)
		{
			@object.SetActive(true);
		}
	}
	
	public void StopAttack ()
	{
	//deactivating seige randomObjects
		for(int i=0;i<randomObjects.Length;i++)
		{
			randomObjects[i].SetActive(false);
		}
		if(@object)
		{
			@object.SetActive(false);
		}
	//entering player in normal base zone
		if(LevelStatus.aiZone==LevelStatus.player.levelStateMachine.seigeAiZone)
		{
			LevelStatus.aiZone=currAiZone;
		}
		//setting new time
		SetTime();
		busy=false;
	}
	
	public void SetTime ()
	{
		//first time enter
		if(time < 0 || !entered)
		{
			time=LevelStatus.skySystem.time + Random.Range(0,Mathf.Clamp01(0.0417f*timeMax));
		}
		else
		{
			time=LevelStatus.skySystem.time + Random.Range(Mathf.Clamp01(0.0417f*timeMin),Mathf.Clamp01(0.0417f*timeMax));
		}
		// Offsets are scaled by 0.0417, clamped to 0..1 and wrapped at 1. For example, sky time
		// 0.95 plus 0.06 gives 1.01, stored as 0.01, and hoursActive 2 then gives endTime 0.01 +
		// 0.0834 = 0.0934.
		if(time > 1) time -= 1;
		endTime=time+Mathf.Clamp01(0.0417f*hoursActive);
		if(endTime > 1) endTime -= 1;
	}
	
	public void OnDisable ()
	{
		CancelInvoke();
	}
	
	public void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position,activeDistance);
	}
	
}
