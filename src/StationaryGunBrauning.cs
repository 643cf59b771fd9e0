/*
 * Finds this model's horizontal and vertical pivots by name and records their starting local
 * rotations, which MoveGun resets to before rotating.
 */
using UnityEngine;

public class StationaryGunBrauning : StationaryGun
{
    protected override void Awake()
    {
        base.Awake();

        _towerTransform = Utils.FindTransform(transform, "Dummy_m2_rot_hor");
        _barrelTransform = Utils.FindTransform(transform, "Dummy_m2_rot_vert");

        if (_towerTransform != null)
        {
            _initialTowerRotation = _towerTransform.localRotation;
        }

        if (_barrelTransform != null)
        {
            _initialBarrelRotation = _barrelTransform.localRotation;
        }
    }
}
