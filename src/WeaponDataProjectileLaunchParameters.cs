/// <summary>
/// Launch parameters that read range, damage, tank damage and head-shot values from
/// ShooterPlayerWeaponData, while keeping the multiplier, explosion power, insta-kill chance and
/// vantage point in their own fields. Overpowered means a multiplier above 1, and the fire rate is
/// FireRate divided by 60, so a FireRate of 600 gives 10.
/// </summary>
public class WeaponDataProjectileLaunchParameters : ProjectileLaunchParameters
{
  public ShooterPlayerWeaponData weaponData;
  public float InstaKillChance;
  public float DamageMultiplier;
  public float PowerExplosion;
  public VantagePoint PlayerVP;

  public override float GetDamage(float range)
  {
    return this.weaponData.GetDamage(range);
  }

  public override float GetDamage1()
  {
    return this.weaponData.Damage1;
  }

  public override float GetDamage2()
  {
    return this.weaponData.Damage2;
  }

  public override float GetRange1()
  {
    return this.weaponData.Range1;
  }

  public override float GetRange2()
  {
    return this.weaponData.Range2;
  }

  public override float GetDamageForTank()
  {
    return this.weaponData.GetDamageForTank();
  }

  public override float GetDamageMultiplier()
  {
    return this.DamageMultiplier;
  }

  public override float GetHeadShotCoef()
  {
    return this.weaponData.GetHeadShotCoef();
  }

  public override float GetPowerExplosion()
  {
    return this.PowerExplosion;
  }

  public override bool GetOverpowered()
  {
    return this.DamageMultiplier > 1.0;
  }

  public override float GetInstaKillChance()
  {
    return this.InstaKillChance;
  }

  public override VantagePoint GetPlayerVP()
  {
    return this.PlayerVP;
  }

  public override float GetFireRate()
  {
    return this.weaponData.FireRate / 60f;
  }
}
