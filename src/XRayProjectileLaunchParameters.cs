/*
 * Plain parameter bag holding XRayPlayerWeaponData, the owner and the fire transform, with no base
 * class.
 */
using UnityEngine;

public class XRayProjectileLaunchParameters
{
  public Vector3 FirePosition = Vector3.zero;
  public Transform FireTransform;
  public Vector3 StartPosition = Vector3.zero;
  public Vector3 EndPosition = Vector3.zero;
  public string Tag;
  public WeaponOwner Owner;
  public WeaponType WeaponType;
  public EDamageType DamageType;
  public float DamageMultiplier;
  public float PowerExplosion;
  /// <summary>
  /// 65535 sets the bits for layers 0 to 15.
  /// </summary>
  public int LayerMask = 65535;
  public XRayPlayerWeaponData weaponData;
  public VantagePoint PlayerVP;

  public bool GetOverpowered()
  {
    return this.DamageMultiplier > 1.0;
  }

  public float GetFireRate()
  {
    // The fire rate is FireRate over 60, so 300 gives 5; overpowered means a multiplier above 1.
    return (float) this.weaponData.FireRate / 60f;
  }

  public float GetDamageMultiplier()
  {
    return this.DamageMultiplier;
  }
}
