/*
 * Extends player weapon data with x-ray beam and area-effect stats. Init runs the base Init, then
 * reads these stats from the optional shooterDescription child and skips them if it is absent.
 * Upgrade offers each parameter to the base class first, then applies its own names. It adds to
 * most values but replaces damage, the AOE damage percent and the automatic flag. InitWeapon
 * attaches an XRayWeaponBehaviour initialised with this data.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

public class XRayPlayerWeaponData : PlayerWeaponData
{
  private float _xrayDuration;
  private float _xrayDamage;
  private float _xrayDebuff;
  private float _aoeRadius;
  private float _aoeDuration;
  private float _healthTransfer;
  /// <summary>
  /// Fire rate is a float here, unlike the int in shooter sub-weapon data, so a fractional upgrade
  /// such as "0.5" parses and adds.
  /// </summary>
  private float _fireRate;
  private bool _isAutomatic;
  private float _xrayAOEDamagePercent;
  private float _damage;

  public float XRayDuration
  {
    get
    {
      return this._xrayDuration;
    }
  }

  public float XRayDamage
  {
    get
    {
      return this._xrayDamage;
    }
  }

  public float XRayDebuff
  {
    get
    {
      return this._xrayDebuff;
    }
  }

  public float AOERadius
  {
    get
    {
      return this._aoeRadius;
    }
  }

  public float AOEDuration
  {
    get
    {
      return this._aoeDuration;
    }
  }

  public float HealthTransfer
  {
    get
    {
      return this._healthTransfer;
    }
  }

  public float FireRate
  {
    get
    {
      return this._fireRate;
    }
  }

  public bool IsAutomatic
  {
    get
    {
      return this._isAutomatic;
    }
  }

  public float XRayAOEDamagePercent
  {
    get
    {
      return this._xrayAOEDamagePercent;
    }
  }

  public float Damage
  {
    get
    {
      return this._damage;
    }
  }

  public override void Init(XmlNode node)
  {
    base.Init(node);
    // Without this child, the fields below keep their current values, which are zero or false on a
    // first Init.
    XmlNode node1 = node.SelectSingleNode("shooterDescription");
    if (node1 == null)
      return;
    this._damage = XmlHelper.GetFloatAttribute(node1, "damage", 0.0f);
    this._aoeDuration = XmlHelper.GetFloatAttribute(node1, "aoeDuration", 0.0f);
    this._aoeRadius = XmlHelper.GetFloatAttribute(node1, "aoeRadius", 0.0f);
    this._healthTransfer = XmlHelper.GetFloatAttribute(node1, "healthTransfer", 0.0f);
    this._xrayDamage = XmlHelper.GetFloatAttribute(node1, "xrayDamage", 0.0f);
    this._xrayDebuff = XmlHelper.GetFloatAttribute(node1, "xrayDebuff", 0.0f);
    this._xrayDuration = XmlHelper.GetFloatAttribute(node1, "xrayDuration", 0.0f);
    this._fireRate = XmlHelper.GetFloatAttribute(node1, "fireRate", 0.0f);
    this._isAutomatic = XmlHelper.GetBoolAttribute(node1, "isAutomatic");
    this._xrayAOEDamagePercent = XmlHelper.GetFloatAttribute(node1, "xrayAOEDamagePercent", 0.0f);
  }

  /// <summary>
  /// Accumulating example: an xrayDuration of 3 with a value of "1.5" becomes 4.5. A value that
  /// fails to parse throws and leaves the field unchanged.
  /// </summary>
  public override void Upgrade(UpgradePoint.UpgradeableParams param)
  {
    base.Upgrade(param);
    switch (param.Name)
    {
      case "aoeDuration":
        this._aoeDuration += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "aoeRadius":
        this._aoeRadius += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "healthTransfer":
        this._healthTransfer += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "xrayDamage":
        this._xrayDamage += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "xrayDebuff":
        this._xrayDebuff += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "xrayDuration":
        this._xrayDuration += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "fireRate":
        this._fireRate += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "isAutomatic":
        this._isAutomatic = bool.Parse(param.UpgradeableValue);
        break;
      case "xrayAOEDamagePercent":
        // The AOE percent is replaced, not added: "30" sets it to 30 regardless of its earlier
        // value.
        this._xrayAOEDamagePercent = float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
      case "damage":
        // Damage is overwritten as well, so an upgrade of "20" sets damage to 20 rather than
        // adding 20.
        this._damage = float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
        break;
    }
  }

  public override BaseWeaponBehaviour InitWeapon(GameObject weaponModel)
  {
    // AddComponent attaches a fresh behaviour on each call, and Init hands it this data object.
    XRayWeaponBehaviour weaponBehaviour = weaponModel.AddComponent<XRayWeaponBehaviour>();
    weaponBehaviour.Init(this);
    return weaponBehaviour;
  }

  public override bool IsBureau()
  {
    return true;
  }
}
