/*
 * Sends a pose number to the Animator's integer parameter "pose": once in Start from poseOnStart,
 * and again on each later SetPose call.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Animator Pose Selector")]
public class AnimatorPoseSelector : MonoBehaviour
{
    public AvatarPose poseOnStart = AvatarPose.Stand;
    private Animator avatar;

    public virtual void Start()
    {
        avatar = GetComponent<Animator>();
        SetPose((int)poseOnStart);
    }

    public virtual void SetPose(int pose)
    {
        // A call before Start, or on an object without an Animator, finds avatar null and does
        // nothing.
        if (avatar != null)
            avatar.SetInteger("pose", pose);
    }
}
