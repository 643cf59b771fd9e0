/*
 * Holds a shooter sub-weapon's combat stats. Init reads them from attributes of one XML node, and
 * Upgrade later changes one stat per call, chosen by name. Most numeric upgrades add to the
 * current value, while strings, booleans and the insta-kill chance are replaced. Spread values
 * live in a WeaponAccuracy object that this instance owns and exposes by reference. Init
 * overwrites every field, so calling it after Upgrade discards any upgrades applied earlier.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

public class ShooterSubWeaponData
{
  /// <summary>
  /// These field initialisers match the fallbacks Init passes for bulletsPerShoot and headShotCoef,
  /// so an instance reads sensibly even before Init runs.
  /// </summary>
  private int _bulletsPerShoot = 1;
  private float _headShotCoef = 1f;
  private float _range1;
  private float _range2;
  private float _damage1;
  private float _damage2;
  private float _damageForTank;
  private string _distortSoundPath;
  private float _distortTime;
  private float _instaKillChance;
  private int _fireRate;
  /// <summary>
  /// This object is created once and never replaced. Init, Upgrade and any caller holding the
  /// getter's result all change the same object in place.
  /// </summary>
  private WeaponAccuracy _weaponAccuracy = new WeaponAccuracy();
  private bool _isAutomatic;
  private bool _isLoopedAnimation;

  public float Range1
  {
    get
    {
      return this._range1;
    }
  }

  public float Range2
  {
    get
    {
      return this._range2;
    }
  }

  public float Damage1
  {
    get
    {
      return this._damage1;
    }
  }

  public float Damage2
  {
    get
    {
      return this._damage2;
    }
  }

  public string DistortSoundPath
  {
    get
    {
      return this._distortSoundPath;
    }
  }

  public float DistortTime
  {
    get
    {
      return this._distortTime;
    }
  }

  public int BulletsPerShoot
  {
    get
    {
      return this._bulletsPerShoot;
    }
  }

  public float DamageForTank
  {
    get
    {
      return this._damageForTank;
    }
  }

  public float HeadShotCoef
  {
    get
    {
      return this._headShotCoef;
    }
  }

  public float InstaKillChance
  {
    get
    {
      return this._instaKillChance;
    }
  }

  public int FireRate
  {
    get
    {
      return this._fireRate;
    }
  }

  public WeaponAccuracy WeaponAccuracy
  {
    get
    {
      return this._weaponAccuracy;
    }
  }

  public bool IsAutomatic
  {
    get
    {
      return this._isAutomatic;
    }
  }

  public bool IsLoopedAnimation
  {
    get
    {
      return this._isLoopedAnimation;
    }
  }

  public virtual void Init(XmlNode node)
  {
    // The third argument is the fallback handed to the helper. Most stats use 0, while
    // headShotCoef and bulletsPerShoot use 1.
    this._range1 = XmlHelper.GetFloatAttribute(node, "range1", 0.0f);
    this._range2 = XmlHelper.GetFloatAttribute(node, "range2", 0.0f);
    this._damage1 = XmlHelper.GetFloatAttribute(node, "damage1", 0.0f);
    this._damage2 = XmlHelper.GetFloatAttribute(node, "damage2", 0.0f);
    this._damageForTank = XmlHelper.GetFloatAttribute(node, "damageForTank", 0.0f);
    this._headShotCoef = XmlHelper.GetFloatAttribute(node, "headShotCoef", 1f);
    this._fireRate = XmlHelper.GetIntAttribute(node, "fireRate", 0);
    this._bulletsPerShoot = XmlHelper.GetIntAttribute(node, "bulletsPerShoot", 1);
    // The attribute named distortSpeed fills DistortTime. The upgrade key uses the same
    // distortSpeed name, so the two must be renamed together.
    this._distortTime = XmlHelper.GetFloatAttribute(node, "distortSpeed", 0.0f);
    this._instaKillChance = XmlHelper.GetFloatAttribute(node, "instaKillChance", 0.0f);
    this._weaponAccuracy.SpreadAngleMax = XmlHelper.GetFloatAttribute(node, "spreadAngleMax", 0.0f);
    this._weaponAccuracy.SpreadAngleMin = XmlHelper.GetFloatAttribute(node, "spreadAngleMin", 0.0f);
    this._weaponAccuracy.SpreadAngleDeltaShot = XmlHelper.GetFloatAttribute(node, "spreadAngleDeltaShot", 0.0f);
    this._weaponAccuracy.SpreadAngleDeltaMove = XmlHelper.GetFloatAttribute(node, "spreadAngleDeltaMove", 0.0f);
    this._weaponAccuracy.SpreadAngleDeltaIdle = XmlHelper.GetFloatAttribute(node, "spreadAngleDeltaIdle", 0.0f);
    this._distortSoundPath = XmlHelper.GetStringAttribute(node, "distortSound");
    this._isAutomatic = XmlHelper.GetBoolAttribute(node, "isAutomatic");
    this._isLoopedAnimation = XmlHelper.GetBoolAttribute(node, "isLoopedAnimation");
  }

  /// <summary>
  /// Applies one named upgrade. A name that matches no case falls through with no change. Numeric
  /// stats accumulate: damage1 of 10 with a value of "2.5" becomes 12.5. A value that fails to
  /// parse throws before the field is assigned, so the stat keeps its old value.
  /// </summary>
  public virtual void Upgrade(UpgradePoint.UpgradeableParams param)
  {
    switch (param.Name)
    {
      case "range1":
        // Values are parsed with the invariant culture, so "0.5" reads the same on every device.
        this._range1 += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "range2":
        this._range2 += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "damage1":
        this._damage1 += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "damage2":
        this._damage2 += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "bulletsPerShoot":
        // Integer stats use int.Parse with the current culture, so the value must be a whole
        // number such as "1". A value such as "1.5" throws.
        this._bulletsPerShoot += int.Parse(param.UpgradeableValue);
        break;
      case "damageForTank":
        this._damageForTank += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "distortSpeed":
        this._distortTime += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "headShotCoef":
        this._headShotCoef += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "fireRate":
        this._fireRate += int.Parse(param.UpgradeableValue);
        break;
      case "spreadAngleMax":
        // The change goes through the property, which returns the shared WeaponAccuracy, so the
        // stored spread is updated directly.
        this.WeaponAccuracy.SpreadAngleMax += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "spreadAngleMin":
        this.WeaponAccuracy.SpreadAngleMin += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "spreadAngleDeltaShot":
        this.WeaponAccuracy.SpreadAngleDeltaShot += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "spreadAngleDeltaMove":
        this.WeaponAccuracy.SpreadAngleDeltaMove += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "spreadAngleDeltaIdle":
        this.WeaponAccuracy.SpreadAngleDeltaIdle += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "distortSound":
        // The sound path is replaced outright, not combined with the old one.
        this._distortSoundPath = param.UpgradeableValue;
        break;
      case "isAutomatic":
        // bool.Parse accepts only "true" or "false", in any letter case; any other text throws.
        this._isAutomatic = bool.Parse(param.UpgradeableValue);
        break;
      case "isLoopedAnimation":
        this._isLoopedAnimation = bool.Parse(param.UpgradeableValue);
        break;
      case "instaKillChance":
        // Unlike the other numeric stats, this chance is overwritten: a value of "0.1" sets it to
        // 0.1 whatever it was before.
        this._instaKillChance = float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
    }
  }
}
