/*
 * Adds turret aiming limits, barrel count and sensitivities to shooter player weapon data, read
 * from the optional shooterDescription child after the base Init. InitWeapon picks the behaviour
 * from the weapon Type. STATIONARY_MAXON gets StationaryGunMaxon, while STATIONARY_BROWING and
 * ENEMY_STATIONARY share StationaryGunBrauning. Any other type gets no component and a null
 * result.
 */
using System.Xml;
using UnityEngine;

public class TurretData : ShooterPlayerWeaponData
{
  /// <summary>
  /// These fields are private and this class has no Upgrade override, so turret limits keep the
  /// values read by Init.
  /// </summary>
  private int _leftAngle;
  private int _rightAngle;
  private int _minVerticalAngle;
  private int _maxVerticalAngle;
  private int _barrelsCount;
  private float _sensivityHorizontal;
  private float _sensivityVertical;

  public int LeftAngle
  {
    get
    {
      return this._leftAngle;
    }
  }

  public int RightAngle
  {
    get
    {
      return this._rightAngle;
    }
  }

  public int MinVerticalAngle
  {
    get
    {
      return this._minVerticalAngle;
    }
  }

  public int MaxVerticalAngle
  {
    get
    {
      return this._maxVerticalAngle;
    }
  }

  public int BarrelsCount
  {
    get
    {
      return this._barrelsCount;
    }
  }

  public float SensivityHorizontal
  {
    get
    {
      return this._sensivityHorizontal;
    }
  }

  public float SensivityVertical
  {
    get
    {
      return this._sensivityVertical;
    }
  }

  public override void Init(XmlNode node)
  {
    base.Init(node);
    // Without this child, the angles, barrel count and sensitivities stay at zero after a first
    // Init.
    XmlNode node1 = node.SelectSingleNode("shooterDescription");
    if (node1 == null)
      return;
    this._leftAngle = XmlHelper.GetIntAttribute(node1, "leftAngle", 0);
    this._rightAngle = XmlHelper.GetIntAttribute(node1, "rightAngle", 0);
    this._minVerticalAngle = XmlHelper.GetIntAttribute(node1, "minVerticalAngle", 0);
    this._maxVerticalAngle = XmlHelper.GetIntAttribute(node1, "maxVerticalAngle", 0);
    this._barrelsCount = XmlHelper.GetIntAttribute(node1, "barrelsCount", 0);
    this._sensivityHorizontal = XmlHelper.GetFloatAttribute(node1, "sensivityHorizontal", 0.0f);
    this._sensivityVertical = XmlHelper.GetFloatAttribute(node1, "sensivityVertical", 0.0f);
  }

  public override BaseWeaponBehaviour InitWeapon(GameObject weaponModel)
  {
    if (this.Type == WeaponType.STATIONARY_MAXON)
    {
      StationaryGunMaxon stationaryGunMaxon = weaponModel.AddComponent<StationaryGunMaxon>();
      stationaryGunMaxon.Init(this);
      return stationaryGunMaxon;
    }
    // Any other type returns null before anything is added to the model, so callers must handle a
    // null behaviour.
    if (this.Type != WeaponType.STATIONARY_BROWING && this.Type != WeaponType.ENEMY_STATIONARY)
      return null;
    StationaryGunBrauning stationaryGunBrauning = weaponModel.AddComponent<StationaryGunBrauning>();
    stationaryGunBrauning.Init(this);
    return stationaryGunBrauning;
  }
}
