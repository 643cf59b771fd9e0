/*
 * Firepoint marker that reports which shooting poses fit at its spot, where each pose sits in
 * world space, and keeps itself on the ground. GetShootPosesSupported runs each of four poses
 * through its mode field, calling TestShootPose for Auto poses. TestShootPose sweeps
 * Utils.CubeCast volumes forward, and sideways for the side poses, ignoring enemy and ally layers.
 * Process runs the base logic and then pulls the marker down onto a collider named "Ground".
 */
using System.Collections.Generic;
using UnityEngine;

public class AIHumanFirePoint : AIHumanFirePoint_Base
{
    /// <summary>
    /// Each of these four modes gates one pose in GetShootPosesSupported. AlwaysEnabled offers the
    /// pose without any cast, Auto offers it only when TestShootPose reports free space, and any
    /// other value leaves it out.
    /// </summary>
    public AIHumanFirePoint_Base.EPoseMode StandingShootPoseMode;
    public AIHumanFirePoint_Base.EPoseMode SitShootPoseMode;
    public AIHumanFirePoint_Base.EPoseMode SitLeftShootPoseMode;
    public AIHumanFirePoint_Base.EPoseMode SitRightShootPoseMode;
    /// <summary>
    /// Builds the list in a fixed order: standing, sit, sit-left, sit-right. AlwaysEnabled
    /// short-circuits the || so no cast runs. Gizmo drawing is off here.
    /// </summary>
    public override List<AIHuman_ShootPoseType> GetShootPosesSupported()
    {
        List<AIHuman_ShootPoseType> list = new List<AIHuman_ShootPoseType>();
        if (this.StandingShootPoseMode == AIHumanFirePoint_Base.EPoseMode.AlwaysEnabled || (this.StandingShootPoseMode == AIHumanFirePoint_Base.EPoseMode.Auto && this.TestShootPose(AIHuman_ShootPoseType.PoseStanding, false)))
        {
            list.Add(AIHuman_ShootPoseType.PoseStanding);
        }
        if (this.SitShootPoseMode == AIHumanFirePoint_Base.EPoseMode.AlwaysEnabled || (this.SitShootPoseMode == AIHumanFirePoint_Base.EPoseMode.Auto && this.TestShootPose(AIHuman_ShootPoseType.PoseSit, false)))
        {
            list.Add(AIHuman_ShootPoseType.PoseSit);
        }
        if (this.SitLeftShootPoseMode == AIHumanFirePoint_Base.EPoseMode.AlwaysEnabled || (this.SitLeftShootPoseMode == AIHumanFirePoint_Base.EPoseMode.Auto && this.TestShootPose(AIHuman_ShootPoseType.PoseSitLeft, false)))
        {
            list.Add(AIHuman_ShootPoseType.PoseSitLeft);
        }
        if (this.SitRightShootPoseMode == AIHumanFirePoint_Base.EPoseMode.AlwaysEnabled || (this.SitRightShootPoseMode == AIHumanFirePoint_Base.EPoseMode.Auto && this.TestShootPose(AIHuman_ShootPoseType.PoseSitRight, false)))
        {
            list.Add(AIHuman_ShootPoseType.PoseSitRight);
        }
        // If every mode excluded its pose, or every Auto cast hit something, the caller still gets
        // a one-element list with standing, so the result is never empty.
        if (list.Count == 0)
        {
            list.Add(AIHuman_ShootPoseType.PoseStanding);
        }
        return list;
    }

    /// <summary>
    /// Converts a local offset from Const into world space through this transform, so the
    /// firepoint's rotation and scale move and turn each pose spot with it. For example, if the
    /// sit-left offset points along local -X and the firepoint is rotated 180 degrees, the spot
    /// lands on the world +X side. An unlisted pose returns the firepoint origin.
    /// </summary>
    public override Vector3 ShootingPosePosition(AIHuman_ShootPoseType pose)
    {
        switch (pose)
        {
            case AIHuman_ShootPoseType.PoseStanding:
                return base.transform.TransformPoint(Const.FIREPOINT_SHOOTINGPOSE_STAND_POS);
            case AIHuman_ShootPoseType.PoseSitLeft:
                return base.transform.TransformPoint(Const.FIREPOINT_SHOOTINGPOSE_LEFT_POS);
            case AIHuman_ShootPoseType.PoseSitRight:
                return base.transform.TransformPoint(Const.FIREPOINT_SHOOTINGPOSE_RIGHT_POS);
            case AIHuman_ShootPoseType.PoseSit:
                return base.transform.TransformPoint(Const.FIREPOINT_SHOOTINGPOSE_SIT_POS);
            default:
                return base.transform.position;
        }
    }

    /// <summary>
    /// Returns true when the casts for the pose hit nothing. The pose's mode is checked again here,
    /// so AlwaysEnabled or AlwaysDisabled return at once and only Auto reaches the casts. Poses
    /// outside the four cases leave isFree at true.
    /// </summary>
    private bool TestShootPose(AIHuman_ShootPoseType pose, bool drawGizmos)
    {
        bool isFree = true;
        // Clears the enemy and ally layer bits and keeps every other layer. Humans standing nearby
        // therefore never block a pose, because AIHumanBehaviour.ApplyLayer puts every human on
        // one of these two layers.
        int mask = ~(1 << Const.EnemyLayer) & ~(1 << Const.AllyLayer);
        switch (pose)
        {
            case AIHuman_ShootPoseType.PoseStanding:
                {
                    if (this.StandingShootPoseMode == AIHumanFirePoint_Base.EPoseMode.AlwaysEnabled)
                    {
                        return true;
                    }
                    if (this.StandingShootPoseMode == AIHumanFirePoint_Base.EPoseMode.AlwaysDisabled)
                    {
                        return false;
                    }
                    Vector3 position = base.transform.TransformPoint(Const.FIREPOINT_SHOOTINGPOSE_STAND_POS);
                    // The cast runs 1.8 units along the firepoint's forward axis from the pose
                    // spot. This checks the firing lane in front of the shooter.
                    Vector3 start = position + base.transform.forward * 1.8f;
                    // Raised 1.5 units for a standing shooter; the seated poses below use 0.95.
                    // isFree becomes false as soon as a cast reports a hit, and &= keeps it false.
                    isFree &= !Utils.CubeCast(position + Vector3.up * 1.5f, start + Vector3.up * 1.5f, 0.3f, 0.35f, mask, drawGizmos);
                    break;
                }
            case AIHuman_ShootPoseType.PoseSit:
                {
                    if (this.SitShootPoseMode == AIHumanFirePoint_Base.EPoseMode.AlwaysEnabled)
                    {
                        return true;
                    }
                    if (this.SitShootPoseMode == AIHumanFirePoint_Base.EPoseMode.AlwaysDisabled)
                    {
                        return false;
                    }
                    Vector3 position2 = base.transform.TransformPoint(Const.FIREPOINT_SHOOTINGPOSE_SIT_POS);
                    Vector3 start2 = position2 + base.transform.forward * 1.8f;
                    isFree &= !Utils.CubeCast(position2 + Vector3.up * 0.95f, start2 + Vector3.up * 0.95f, 0.3f, 0.35f, mask, drawGizmos);
                    break;
                }
            case AIHuman_ShootPoseType.PoseSitLeft:
                {
                    if (this.SitLeftShootPoseMode == AIHumanFirePoint_Base.EPoseMode.AlwaysEnabled)
                    {
                        return true;
                    }
                    if (this.SitLeftShootPoseMode == AIHumanFirePoint_Base.EPoseMode.AlwaysDisabled)
                    {
                        return false;
                    }
                    // Side poses need two clear casts. The first runs from the firepoint origin to
                    // the side spot at 0.7 height with wider sizes (0.8, 0.6), covering the
                    // sidestep itself. The second runs forward from the side spot at seated
                    // height. Either hit rejects the pose.
                    Vector3 position3 = base.transform.position;
                    Vector3 position4 = base.transform.TransformPoint(Const.FIREPOINT_SHOOTINGPOSE_LEFT_POS);
                    Vector3 start3 = position4 + base.transform.forward * 1.8f;
                    isFree &= !Utils.CubeCast(position3 + Vector3.up * 0.7f, position4 + Vector3.up * 0.7f, 0.8f, 0.6f, mask, drawGizmos);
                    isFree &= !Utils.CubeCast(position4 + Vector3.up * 0.95f, start3 + Vector3.up * 0.95f, 0.3f, 0.35f, mask, drawGizmos);
                    break;
                }
            case AIHuman_ShootPoseType.PoseSitRight:
                {
                    if (this.SitRightShootPoseMode == AIHumanFirePoint_Base.EPoseMode.AlwaysEnabled)
                    {
                        return true;
                    }
                    if (this.SitRightShootPoseMode == AIHumanFirePoint_Base.EPoseMode.AlwaysDisabled)
                    {
                        return false;
                    }
                    Vector3 position5 = base.transform.position;
                    Vector3 position6 = base.transform.TransformPoint(Const.FIREPOINT_SHOOTINGPOSE_RIGHT_POS);
                    Vector3 start4 = position6 + base.transform.forward * 1.8f;
                    // Mirror of the sit-left check, using the right-hand offset.
                    isFree &= !Utils.CubeCast(position5 + Vector3.up * 0.7f, position6 + Vector3.up * 0.7f, 0.8f, 0.6f, mask, drawGizmos);
                    isFree &= !Utils.CubeCast(position6 + Vector3.up * 0.95f, start4 + Vector3.up * 0.95f, 0.3f, 0.35f, mask, drawGizmos);
                    break;
                }
        }
        return isFree;
    }

    /// <summary>
    /// The base processing runs first, then the ground snap, so any position the base changes is
    /// corrected onto the ground in the same call.
    /// </summary>
    public override void Process()
    {
        base.Process();
        this.SnapToGround();
    }

    private void SnapToGround()
    {
        // The ray starts 0.5 above the marker and is 1 unit long. It only finds ground between 0.5
        // above and 0.5 below the current position, so a marker floating higher than that stays
        // where it is.
        Ray ray = new Ray(base.transform.position + new Vector3(0f, 0.5f, 0f), new Vector3(0f, -1f, 0f));
        // Only colliders whose object name is exactly "Ground" count. If several match, each one
        // overwrites the position in turn and the last hit in the returned array wins.
        foreach (RaycastHit raycastHit in Physics.RaycastAll(ray, 1f))
        {
            if (raycastHit.collider.gameObject.name == "Ground")
            {
                base.transform.position = raycastHit.point;
            }
        }
    }
}
