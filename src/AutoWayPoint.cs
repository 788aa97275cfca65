/*
 * Registers a level waypoint with the shared level state and draws editor gizmos for its links.
 * Awake adds it to LevelStatus.waypoints and Start then has the player's level state machine
 * recompute its connections; both steps are skipped once added is set. OnDisable removes it
 * through the same state machine, but only when added is set.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Shooter Engine/Level/AutoWayPoint")]
public class AutoWayPoint : MonoBehaviour
{
	public string groupName = "Shared";
	public float pauseTime = 10;
	public bool useOnlyIfVisible = false;
	[System.NonSerialized]
	public bool added = false;
	[System.NonSerialized]
	public List<AutoWayPoint> connected = new List<AutoWayPoint>();
	
	void Awake()
	{
		if(!added)
			LevelStatus.waypoints.Add(this);
	}
	
	void Start()
	{
		if(!added)
			LevelStatus.player.levelStateMachine.RecalculateConnectedWaypoints(this);
	}
	
	void OnDisable()
	{
		if(added)
			LevelStatus.player.levelStateMachine.RemoveWaypointFromList(this);
	}

	//Draw waypoint icon, called by unity if developer activates gizmos 
	void OnDrawGizmos ()
	{
		Gizmos.DrawIcon(transform.position, "Waypoint.tif");
	}
	
	//Draw waypoint connections, called by unity if developer activates gizmos
	//when the waypoint is selected in the inspector
	void OnDrawGizmosSelected()
	{
		for(int i=0; i<connected.Count; i++)
		{
			if(connected[i] != null)
			{
				// Links where either end is visibility-only draw red when a linecast between the
				// two points hits any collider and green when it is clear; all other links are
				// green.
				if(useOnlyIfVisible || connected[i].useOnlyIfVisible)
				{
					if(Physics.Linecast(transform.position, connected[i].transform.position))
					{
						Gizmos.color = Color.red;
						Gizmos.DrawLine(transform.position, connected[i].transform.position);
					}
					else
					{
						Gizmos.color = Color.green;
						Gizmos.DrawLine(transform.position, connected[i].transform.position);
					}
				}
				else
				{
					Gizmos.color = Color.green;
					Gizmos.DrawLine(transform.position, connected[i].transform.position);
				}
			}
		}
	}
}
