/*
 * Wraps a ShooterSubWeaponData that holds the shooter-specific values and exposes them through
 * read-only properties that forward to it. Init loads the base settings, then passes the
 * shooterDescription child node, if present, to the sub-data; Upgrade likewise hands each
 * parameter to both the base and the sub-data. The damage, tank-damage and head-shot overrides
 * read those forwarded values.
 */
using System;
using System.Xml;
using UnityEngine;

public class ShooterPlayerWeaponData : PlayerWeaponData
{
    private ShooterSubWeaponData _shooterSubWeaponData = new ShooterSubWeaponData();
    public float InstakillChance { get { return _shooterSubWeaponData.InstaKillChance; } }
    public float DistortTime { get { return _shooterSubWeaponData.DistortTime; } }
    public int BulletsPerShoot { get { return _shooterSubWeaponData.BulletsPerShoot; } }
    public float DamageForTank { get { return _shooterSubWeaponData.DamageForTank; } }
    public float Range1 { get { return _shooterSubWeaponData.Range1; } }
    public float Range2 { get { return _shooterSubWeaponData.Range2; } }
    public float Damage1 { get { return _shooterSubWeaponData.Damage1; } }
    public float Damage2 { get { return _shooterSubWeaponData.Damage2; } }
    public float HeadShotCoef { get { return _shooterSubWeaponData.HeadShotCoef; } }

    public int FireRate { get { return _shooterSubWeaponData.FireRate; }}
    public WeaponAccuracy WeaponAccuracy { get { return _shooterSubWeaponData.WeaponAccuracy;} }
    public bool IsAutomatic { get { return _shooterSubWeaponData.IsAutomatic; } }
    public bool IsLoopedAnimation { get { return _shooterSubWeaponData.IsLoopedAnimation; } }
    public string DistortSoundPath { get { return _shooterSubWeaponData.DistortSoundPath; } }

    public override void Init(XmlNode node)
    {
        base.Init(node);
        XmlNode shooterDescriptionNode = node.SelectSingleNode("shooterDescription");
        if ( shooterDescriptionNode!=null )
        {
            _shooterSubWeaponData.Init(shooterDescriptionNode);
        }
    }

    public override void Upgrade(UpgradePoint.UpgradeableParams param)
    {
        base.Upgrade(param);
        _shooterSubWeaponData.Upgrade(param);
    }

    public override BaseWeaponBehaviour InitWeapon(GameObject weaponModel)
    {
        // Each call adds a new component to the model and hands it this data object.
        ShooterPlayerWeaponBehaviour shooterWeaponBehaviour = weaponModel.AddComponent<ShooterPlayerWeaponBehaviour>();
        shooterWeaponBehaviour.Init(this);
        return shooterWeaponBehaviour;
    }

    public override float GetDamage(float range)
    {
        if (Range2 > Range1)
        {
            // Same range falloff as the psycho data: Range1 0, Range2 50, Damage1 60, Damage2 20
            // and range 25 give 40.
            return Mathf.Lerp(Damage1, Damage2, (Mathf.Clamp(range, Range1, Range2) - Range1) / (Range2 - Range1));
        }

        // When Range2 is not above Range1, Damage1 is returned without dividing.
        return Damage1;
    }

    public override float GetDamageForTank()
    {
        return DamageForTank;
    }

    public override float GetHeadShotCoef()
    {
        return HeadShotCoef;
    }

    public override bool IsBureau()
    {
        // True only for the ANTI_TANK weapon type.
        return Type == WeaponType.ANTI_TANK;
    }
}
