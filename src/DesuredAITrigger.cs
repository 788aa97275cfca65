/*
 * Sends an "Action" message to actionObject when a FriendlyAI enters this trigger and its
 * GameObject is listed in the arr list of the linked EnemyRespawn or EnemyMassRespawn. If neither
 * component was assigned, OnEnable looks both up on the object found at respawnPath. Either one
 * may stay null, and each is checked separately when something enters.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Desured AI Trigger")]
public class DesuredAITrigger : MonoBehaviour
{
    public EnemyRespawn enemyRespawn;
    public EnemyMassRespawn enemyMassRespawn;
    public string respawnPath = string.Empty;
    public GameObject actionObject;
    private FriendlyAI friend;

    public virtual void OnEnable()
    {
        //need to fill the respawn class
        if (enemyRespawn == null && enemyMassRespawn == null && respawnPath != string.Empty)
        {
            // GameObject.Find returns only active objects, so a path to an inactive respawn object
            // leaves both references null.
            GameObject respawnObject = GameObject.Find(respawnPath);
            if (respawnObject != null)
            {
                enemyRespawn = respawnObject.GetComponent<EnemyRespawn>();
                enemyMassRespawn =respawnObject.GetComponent<EnemyMassRespawn>();
            }
        }
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        //check whether this player is friendly AI
        friend = col.gameObject.GetComponent<FriendlyAI>();
        // Colliders without FriendlyAI are ignored; the component found is also kept in friend.
        if (friend == null)
            return;
        int i = 0;
        //if we've found that friendly AI, then check whether it's the one of current enemy respawn public array'
        if (enemyRespawn != null && enemyRespawn.arr.Count > 0)
        {
            for (i = 0; i < enemyRespawn.arr.Count; i++)
            {
                // The loop does not stop at a match, so an object listed twice sends the message
                // twice. DontRequireReceiver lets the message go out even when no receiver exists.
                if (friend.gameObject == enemyRespawn.arr[i])
                {
                    if (actionObject != null)
                        actionObject.SendMessage("Action", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        //the same here
        if (enemyMassRespawn != null && enemyMassRespawn.arr.Count > 0)
        {
            for (i = 0; i < enemyMassRespawn.arr.Count; i++)
            {
                if (friend.gameObject == enemyMassRespawn.arr[i])
                {
                    if (actionObject != null)
                        actionObject.SendMessage("Action", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
