/*
 * Swaps one player object for another when the current player enters this trigger. Start waits a
 * frame, caches both Player components and leaves only the current player active. On entry, the
 * current player is destroyed, and the replacement is activated at its position and yaw with the
 * same third-person start setting. The replacement is then registered as LevelStatus.player and
 * given its camera.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Replace Player On Trigger Enter")]
public class ReplacePlayer : MonoBehaviour
{
    public Transform currentPlayer;
    public Transform playerToReplace;
    Player currPlayer;
    Player replacePlayer;

    public virtual System.Collections.IEnumerator Start()
    {
        //skip the first frame
        yield return Time.timeSinceLevelLoad > 0;
        currPlayer = currentPlayer.GetComponent<Player>();
        replacePlayer = playerToReplace.GetComponent<Player>();
        currentPlayer.gameObject.SetActive(true);
        playerToReplace.gameObject.SetActive(false);
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        if (col.transform == currentPlayer)
        {
            //destroy current play
            Spawner.Destroy(currentPlayer.gameObject);
            playerToReplace.gameObject.SetActive(true);
            playerToReplace.position = currentPlayer.position;
            // Keeps the replacement's own pitch and roll and takes only the yaw (the y Euler
            // angle) from the current player.
            Quaternion replaceRotation = playerToReplace.rotation;
            Vector3 replaceAngles = replaceRotation.eulerAngles;
            replaceAngles.y = currentPlayer.rotation.eulerAngles.y;
            replaceRotation.eulerAngles = replaceAngles;
            playerToReplace.rotation = replaceRotation;

            //copy the view mode
            replacePlayer.tpsCam.startThirdPerson = currPlayer.tpsCam.startThirdPerson;
            replacePlayer.tpsAnim.IsDead(); //reset the animation
            LevelStatus.player = replacePlayer;
            replacePlayer.levelStateMachine.ChangeCamera(replacePlayer.camTransform);//check the right camera
        }
    }
}
