/*
 * Firepoint that pairs with a stationary gun under StationaryGunParent. Start runs the base path
 * lookup, then reuses a gun already placed under that parent. Otherwise it strips the parent's
 * renderers, builds a gun from turret data looked up by a fixed id, binds it to the white box and
 * gives it to the enemy side. Only the standing pose is offered, and its world position comes from
 * the standing offset. TestShootPose cube-casts forward from that position to see whether the
 * space is clear.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIHumanFirePoint_StationaryGun : AIHumanFirePoint_Base
{
    const string ENEMY_STATIONARY_GUN = "19";

    public Transform StationaryGunParent;
    public StationaryGun PlacedStationaryGun
    {
        get;
        private set;
    }
    /// <summary>
    /// Hides the base Start and calls it first, so reachable firepoints are filled before the gun
    /// is set up.
    /// </summary>
    new void Start()
    {
        base.Start();
        if (StationaryGunParent != null)
        {
            StationaryGunWhiteBox box = StationaryGunParent.GetComponentInChildren<StationaryGunWhiteBox>();
            PlacedStationaryGun = StationaryGunParent.GetComponentInChildren<StationaryGun>();
            if (PlacedStationaryGun == null)
            {
                // Passing true also collects renderers on inactive objects; only the Renderer
                // components are destroyed, not their GameObjects.
                Renderer[] renderers = StationaryGunParent.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer r in renderers)
                {
                    Destroy(r);
                }
                 
                TurretData tmp = Singleton.WeaponManager.GetTurretById(int.Parse(ENEMY_STATIONARY_GUN));
                PlacedStationaryGun = WeaponFactory.Create(tmp) as StationaryGun;
                // A StationaryGunWhiteBox must exist under the parent whenever no gun was found
                // there.
                PlacedStationaryGun.BindTo(box.transform);

                PlacedStationaryGun.transform.GetComponentInChildren<StationaryGunBrauning>().WeaponOwner = WeaponOwner.EnemyHuman;
            }
        }
    }
	
    public override List<AIHuman_ShootPoseType> GetShootPosesSupported()
    {
        List<AIHuman_ShootPoseType> shootPosesSupported = new List<AIHuman_ShootPoseType>();

        // only standing pose
        shootPosesSupported.Add(AIHuman_ShootPoseType.PoseStanding);

        if (shootPosesSupported.Count == 0)
        {
            shootPosesSupported.Add(AIHuman_ShootPoseType.PoseStanding);
        }
        return shootPosesSupported;
    }

    public override Vector3 ShootingPosePosition(AIHuman_ShootPoseType pose)
    {
        // The pose argument is ignored; every pose maps to the standing offset.
        return transform.TransformPoint(Const.FIREPOINT_SHOOTINGPOSE_STAND_POS);
    }

    bool TestShootPose(AIHuman_ShootPoseType pose, bool drawGizmos)
    {
        bool success = true;
        Vector3 checkPos;
        Vector3 checkPos2;
        // Mask of all layers except the enemy and ally layers, so characters standing nearby do
        // not block the test.
        int collisionLayers = ~(1 << Const.EnemyLayer) & ~(1 << Const.AllyLayer);
        checkPos = transform.TransformPoint(Const.FIREPOINT_SHOOTINGPOSE_STAND_POS);
        checkPos2 = checkPos + transform.forward * 1.8f;
        // Casts along the 1.8 units in front of the standing position, raised 1.5 up; any hit
        // turns the result false.
        success &= !Utils.CubeCast(checkPos + Vector3.up * 1.5f, checkPos2 + Vector3.up * 1.5f, 0.3f, 0.35f, collisionLayers, drawGizmos);
        return success;
    }
}
