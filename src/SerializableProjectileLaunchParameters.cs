/*
 * Launch parameters that carry every value in their own fields instead of in weapon data.
 * GetDamage interpolates between two range and damage points, and the insta-kill chance and fire
 * rate are always zero.
 */
using UnityEngine;

public class SerializableProjectileLaunchParameters : ProjectileLaunchParameters
{
  public float Range1;
  public float Range2;
  public float Damage1;
  public float Damage2;
  public float DamageForTank;
  public float DamageMultiplier = 1f;
  public float HeadShotCoef = 1f;
  public float PowerExplosion = 35000f;
  public float ChargeTime;
  public bool Overpowered;
  public VantagePoint PlayerVP;

  public override float GetDamage(float range)
  {
    // Without a valid range span, the near damage applies at every distance.
    if (this.Range2 <= this.Range1)
      return this.Damage1;
    // With ranges 10 to 30 and damage 50 to 20, a range of 25 gives t = 0.75 and a damage of 27.5;
    // ranges outside the span clamp to its ends.
    float t = (Mathf.Clamp(range, this.Range1, this.Range2) - this.Range1) / (this.Range2 - this.Range1);
    return Mathf.Lerp(this.Damage1, this.Damage2, t);
  }

  public override float GetDamage1()
  {
    return this.Damage1;
  }

  public override float GetDamage2()
  {
    return this.Damage2;
  }

  public override float GetRange1()
  {
    return this.Range1;
  }

  public override float GetRange2()
  {
    return this.Range2;
  }

  public override float GetDamageForTank()
  {
    return this.DamageForTank;
  }

  public override float GetDamageMultiplier()
  {
    return this.DamageMultiplier;
  }

  public override float GetHeadShotCoef()
  {
    return this.HeadShotCoef;
  }

  public override float GetPowerExplosion()
  {
    return this.PowerExplosion;
  }

  public override bool GetOverpowered()
  {
    // Reports the stored Overpowered flag.
    return this.Overpowered;
  }

  public override VantagePoint GetPlayerVP()
  {
    return this.PlayerVP;
  }

  public override float GetInstaKillChance()
  {
    return 0.0f;
  }

  public override float GetFireRate()
  {
    return 0.0f;
  }
}
