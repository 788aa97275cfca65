/*
 * Each frame, rays are cast along this transform's forward direction, or along the auto-aim
 * direction, to compute two world points. The fixed point sits at range, or on the auto-aim enemy.
 * The aim point moves to a ray hit when that hit is beyond the nearer reference transform and
 * inside the aim cone. Results go into static fields and are optionally copied onto the target
 * transforms. In third person Update2 drives this work; otherwise LateUpdate does, and then it
 * broadcasts LateUpdate4. Start must run first to cache the transforms.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Camera/Camera Aim Targets")]
public class CameraAimTargets : MonoBehaviour
{
    public Transform aimTarget;

    public Transform fixedTarget;

    public float range = 50f;

    public float maxAimAngle = 30f;

    public Transform angleFrom;

    public float minDistance = 1f;

    public Transform distanceFrom;

    public LayerMask aimRaycastMask = -1;

    public LayerMask fixedRaycastMask = -1;

    [NonSerialized]
    public static Vector3 aimTargetPos = Vector3.zero;

    [NonSerialized]
    public static Vector3 fixedTargetPos = Vector3.zero;

    [NonSerialized]
    public static bool tooClose;

    [NonSerialized]
    public static bool aimed;

    private Transform t;

    private Transform root;

    private Transform distantTransform;

    public virtual void Start()
    {
        t = transform;
        root = t.root;
        // Picks whichever of distanceFrom and angleFrom is farther from this transform; for
        // example distances 0.5 and 2 choose angleFrom. Ray hits nearer than it never become the
        // aim point.
        distantTransform = (Vector3.Distance(t.position, distanceFrom.position)
            < Vector3.Distance(t.position, angleFrom.position))
            ? angleFrom
            : distanceFrom;
    }

    public virtual void Update2()
    {
        if (GameStatus.gameType == GameType.ThirdPerson)
        {
            t.rotation = LevelStatus.player.tpsAnim.camRotation;
            AimTargets();
        }
    }

    public virtual void LateUpdate()
    {
        if (GameStatus.gameType != GameType.ThirdPerson)
        {
            AimTargets();
        }
    }

    public virtual void AimTargets()
    {
        Vector3 tDir = PlayerSpeech.autoAim ? PlayerSpeech.targetDir : t.TransformDirection(Vector3.forward);
        Vector3 aDir = angleFrom.TransformDirection(Vector3.forward);
        fixedTargetPos = (PlayerSpeech.autoAim && PlayerSpeech.enemy != null)
            ? PlayerSpeech.enemy.position
            : (t.position + tDir * range);
        aimTargetPos = fixedTargetPos;
        RaycastHit rayHit = default(RaycastHit);
        // A hit is kept only past distantTransform and under maxAimAngle from angleFrom's forward.
        // A hit at 40° with the default 30 leaves the aim point on the fixed point.
        if (
            Physics.Raycast(t.position, tDir, out rayHit, range, aimRaycastMask.value)
            && !(Vector3.Distance(t.position, rayHit.point)
                <= Vector3.Distance(t.position, distantTransform.position))
            && !(Vector3.Angle(aDir, rayHit.point - angleFrom.position) >= maxAimAngle)
        )
        {
            aimTargetPos = rayHit.point;
        }
        // A short probe of length minDistance from distanceFrom marks the view as blocked, which
        // forces aimed false. Auto-aim skips this probe.
        if (
            !PlayerSpeech.autoAim
            && Physics.Raycast(distanceFrom.position, tDir, minDistance, fixedRaycastMask.value)
        )
        {
            tooClose = true;
            aimed = false;
        }
        else
        {
            tooClose = false;
            bool aiming;
            if (PlayerSpeech.autoAim)
            {
                aiming = true;
            }
            else
            {
                aiming = PlayerSpeech.downSight;
                if (!(aiming))
                {
                    // Without sighting down, aiming counts only when the fixed point lies inside
                    // the cone.
                    aiming = (Vector3.Angle(aDir, fixedTargetPos - angleFrom.position) < maxAimAngle);
                }
            }
            aimed = aiming;
        }
        if (aimTarget != null)
        {
            aimTarget.position = aimTargetPos;
        }
        if (fixedTarget != null)
        {
            fixedTarget.position = fixedTargetPos;
        }
        if (GameStatus.gameType != GameType.ThirdPerson)
        {
            // Lets components under the root react after fresh targets are set.
            root.BroadcastMessage(
                "LateUpdate4",
                SendMessageOptions.DontRequireReceiver
            );
        }
    }

    public virtual void Main()
    {
    }
}
