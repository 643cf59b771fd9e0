/*
 * Extends player weapon data with the tesla coil's chain, stun and explosion stats. Init runs the
 * base Init first, then reads these stats from the optional shooterDescription child. Upgrade
 * offers each parameter to the base class first, then checks it against its own names, adding to
 * most numbers and replacing booleans and a few others. InitWeapon attaches a
 * TeslaCoilWeaponBehaviour to the given model and hands it this data.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

public class TeslaCoilPlayerWeaponData : PlayerWeaponData
{
  /// <summary>
  /// The count is stored as an int but returned through MaxBounceTargets as a float.
  /// </summary>
  private int _maxBounceTargets;
  private float _stunChance;
  private float _stunDamage;
  private float _stunDuration;
  private float _bounceRadius;
  private float _damageMaxHoldTime;
  private bool _lockdown;
  private float _explosionChance;
  private float _explosionDamage;
  private float _explosionRadius;
  private float _bounceSpawnChance;
  private bool _isLoopedAnimation;
  private float _damage;
  /// <summary>
  /// The field starts at zero and Init also falls back to zero, so a missing attribute leaves a
  /// zero coefficient.
  /// </summary>
  private float _headShotCoef;
  private float _bounceDamagePercent;
  private bool _bounceStun;
  private float _maxTimeChain;
  private float _timeOutChain;

  public float MaxBounceTargets
  {
    get
    {
      return this._maxBounceTargets;
    }
  }

  public float StunChance
  {
    get
    {
      return this._stunChance;
    }
  }

  public float StunDamage
  {
    get
    {
      return this._stunDamage;
    }
  }

  public float StunDuration
  {
    get
    {
      return this._stunDuration;
    }
  }

  public float BounceRadius
  {
    get
    {
      return this._bounceRadius;
    }
  }

  public float DamageMaxHoldTime
  {
    get
    {
      return this._damageMaxHoldTime;
    }
  }

  public bool Lockdown
  {
    get
    {
      return this._lockdown;
    }
  }

  public float ExplosionChance
  {
    get
    {
      return this._explosionChance;
    }
  }

  public float ExplosionDamage
  {
    get
    {
      return this._explosionDamage;
    }
  }

  public float ExplosionRadius
  {
    get
    {
      return this._explosionRadius;
    }
  }

  public float BounceSpawnChance
  {
    get
    {
      return this._bounceSpawnChance;
    }
  }

  public bool IsLoopedAnimation
  {
    get
    {
      return this._isLoopedAnimation;
    }
  }

  public float Damage
  {
    get
    {
      return this._damage;
    }
  }

  public float HeadShotCoef
  {
    get
    {
      return this._headShotCoef;
    }
  }

  public float BounceDamagePercent
  {
    get
    {
      return this._bounceDamagePercent;
    }
  }

  public bool BounceStun
  {
    get
    {
      return this._bounceStun;
    }
  }

  public float MaxTimeChain
  {
    get
    {
      return this._maxTimeChain;
    }
  }

  public float TimeOutChain
  {
    get
    {
      return this._timeOutChain;
    }
  }

  public override void Init(XmlNode node)
  {
    base.Init(node);
    // Only the first shooterDescription child is used. When there is none, the base data is still
    // loaded and every field below keeps its current value, which is zero or false on a first
    // Init.
    XmlNode node1 = node.SelectSingleNode("shooterDescription");
    if (node1 == null)
      return;
    // Read as an integer to match the int field, so the attribute should be a whole number.
    this._maxBounceTargets = XmlHelper.GetIntAttribute(node1, "maxBounceTargets", 0);
    this._bounceDamagePercent = XmlHelper.GetFloatAttribute(node1, "bounceDamagePercent", 0.0f);
    this._stunChance = XmlHelper.GetFloatAttribute(node1, "stunChance", 0.0f);
    this._stunDamage = XmlHelper.GetFloatAttribute(node1, "stunDamage", 0.0f);
    this._stunDuration = XmlHelper.GetFloatAttribute(node1, "stunDuration", 0.0f);
    this._bounceRadius = XmlHelper.GetFloatAttribute(node1, "bounceRadius", 0.0f);
    this._damageMaxHoldTime = XmlHelper.GetFloatAttribute(node1, "damageMaxHoldTime", 0.0f);
    this._lockdown = XmlHelper.GetBoolAttribute(node1, "lockdown");
    this._explosionChance = XmlHelper.GetFloatAttribute(node1, "explosionChance", 0.0f);
    this._explosionDamage = XmlHelper.GetFloatAttribute(node1, "explosionDamage", 0.0f);
    this._explosionRadius = XmlHelper.GetFloatAttribute(node1, "explosionRadius", 0.0f);
    this._bounceSpawnChance = XmlHelper.GetFloatAttribute(node1, "bounceSpawnChance", 0.0f);
    this._isLoopedAnimation = XmlHelper.GetBoolAttribute(node1, "isLoopedAnimation");
    this._damage = XmlHelper.GetFloatAttribute(node1, "damage", 0.0f);
    this._headShotCoef = XmlHelper.GetFloatAttribute(node1, "headShotCoef", 0.0f);
    // This is the only read here that passes an explicit false fallback; the other boolean reads
    // use the two-argument helper call.
    this._bounceStun = XmlHelper.GetBoolAttribute(node1, "bounceStun", false);
    this._maxTimeChain = XmlHelper.GetFloatAttribute(node1, "maxTimeChain", 0.0f);
    this._timeOutChain = XmlHelper.GetFloatAttribute(node1, "timeOutChain", 0.0f);
  }

  /// <summary>
  /// Most numbers add to their current value: a stunChance of 0.2 with "0.05" becomes 0.25. The
  /// booleans, bounceDamagePercent, maxTimeChain and timeOutChain are replaced instead.
  /// </summary>
  public override void Upgrade(UpgradePoint.UpgradeableParams param)
  {
    base.Upgrade(param);
    switch (param.Name)
    {
      case "maxBounceTargets":
        // Parsed with int.Parse and the current culture, so a value such as "1.5" throws and the
        // count is unchanged.
        this._maxBounceTargets += int.Parse(param.UpgradeableValue);
        break;
      case "stunChance":
        this._stunChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "stunDamage":
        this._stunDamage += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "stunDuration":
        this._stunDuration += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "bounceRadius":
        this._bounceRadius += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "damageMaxHoldTime":
        this._damageMaxHoldTime += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "lockdown":
        this._lockdown = bool.Parse(param.UpgradeableValue);
        break;
      case "explosionChance":
        this._explosionChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "explosionDamage":
        this._explosionDamage += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "explosionRadius":
        this._explosionRadius += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "bounceSpawnChance":
        this._bounceSpawnChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "damage":
        this._damage += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "headShotCoef":
        this._headShotCoef += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "isLoopedAnimation":
        this._isLoopedAnimation = bool.Parse(param.UpgradeableValue);
        break;
      case "bounceDamagePercent":
        // The percent is overwritten, not added: a value of "50" sets it to 50 whatever it held
        // before.
        this._bounceDamagePercent = float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "bounceStun":
        this._bounceStun = bool.Parse(param.UpgradeableValue);
        break;
      case "maxTimeChain":
        // Both chain timings are replaced by the upgrade value rather than accumulated.
        this._maxTimeChain = float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "timeOutChain":
        this._timeOutChain = float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
    }
  }

  public override BaseWeaponBehaviour InitWeapon(GameObject weaponModel)
  {
    // AddComponent attaches a new behaviour on every call, so calling this twice on one model
    // leaves two behaviours on it.
    TeslaCoilWeaponBehaviour weaponBehaviour = weaponModel.AddComponent<TeslaCoilWeaponBehaviour>();
    weaponBehaviour.Init(this);
    return weaponBehaviour;
  }

  public override bool IsBureau()
  {
    return true;
  }
}
