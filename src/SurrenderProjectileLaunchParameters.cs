/*
 * Plain parameter bag holding PsychoPlayerWeaponData, the owner and the fire transform, with a
 * fixed fire rate of -1.
 */
using UnityEngine;

public class SurrenderProjectileLaunchParameters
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
  public PsychoPlayerWeaponData weaponData;
  public VantagePoint PlayerVP;

  public bool GetOverpowered()
  {
    // Any multiplier above 1 counts as overpowered.
    return this.DamageMultiplier > 1.0;
  }

  public float GetDamageMultiplier()
  {
    return this.DamageMultiplier;
  }

  public float GetFireRate()
  {
    return -1f;
  }
}
