/*
 * Extends the player weapon data with railgun values: min and max charge time, min and max damage,
 * a charge sound and two charge effect models, knockback chance, area damage and radius,
 * insta-kill chance and a separate tank damage, all read from an optional shooterDescription child
 * node. Upgrade lets the base class handle the parameter first, then adds to the numeric fields or
 * replaces the sound and effect names. InitWeapon attaches a RailgunWeaponBehaviour that is given
 * this data object.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

public class RailgunPlayerWeaponData : PlayerWeaponData
{
    private float _maxDamage;
    private float _minDamage;
    private float _knockbackChance;
    private float _aoeRadius;
    private float _aoeDamage;
    private float _instaKillChance;
    private float _minChargeTime;
    private float _maxChargeTime;
    /// <summary>
    /// The three string fields have no initializer, so they stay null when shooterDescription is
    /// missing.
    /// </summary>
    private string _chargeSound;
    private string _baseChargeEffect;
    private string _maxChargeEffect;
    /// <summary>
    /// Starts at 1 and is what GetHeadShotCoef returns; neither Init nor Upgrade here changes it.
    /// </summary>
    private float _headShotCoef = 1;
    private float _damageForTank;


    public float MaxDamage { get { return _maxDamage; }}
    public float MinDamage { get { return _minDamage; }}
    public float KnockbackChance { get { return _knockbackChance; } }
    public float AOERadius { get { return _aoeRadius; } }
    public float AOEDamage { get { return _aoeDamage; } }
    public float InstaKillChance { get { return _instaKillChance; } }
    public float MinChargeTime { get { return _minChargeTime; } }
    public float MaxChargeTime { get { return _maxChargeTime; } }
    public string ChargeSound { get { return _chargeSound; } }
    public string BaseChargeEffect { get { return _baseChargeEffect; } }
    public string MaxChargeEffect { get { return _maxChargeEffect; } }
    public float HeadShotCoef { get { return _headShotCoef; } }
    public float DamageForTank { get { return _damageForTank; } }

    public override float GetHeadShotCoef()
    {
        return HeadShotCoef;
    }

    public override void Init(XmlNode node)
    {
        // Base settings load first; without shooterDescription every railgun number below stays 0.
        base.Init(node);

        XmlNode shooterDescriptionNode = node.SelectSingleNode("shooterDescription");
        if ( shooterDescriptionNode != null )
        {
                // Each number here passes 0 as its default, while the three strings are read
                // without one.
                _minChargeTime = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "minChargeTime", 0);
                _maxChargeTime = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "maxChargeTime", 0);
                _chargeSound = XmlHelper.GetStringAttribute(shooterDescriptionNode, "chargeSound");
                _baseChargeEffect = XmlHelper.GetStringAttribute(shooterDescriptionNode, "baseChargeEffectModel");
                _maxChargeEffect = XmlHelper.GetStringAttribute(shooterDescriptionNode, "maxChargeEffectModel");
                _maxDamage = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "maxDamage",0);
                _minDamage = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "minDamage", 0);
                _knockbackChance = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "knockbackChance", 0);
                _aoeDamage = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "aoeDamage", 0);
                _aoeRadius = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "aoeRadius", 0);
                _instaKillChance = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "instaKillChance", 0);
                _damageForTank = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "damageForTank",0);
        }

        
    }

    public override void Upgrade(UpgradePoint.UpgradeableParams param)
    {
        // The base class applies the parameter first; names this switch does not list are ignored.
        base.Upgrade(param);
        switch (param.Name)
        {
            case "minChargeTime":
                _minChargeTime += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "maxChargeTime":
                _maxChargeTime += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            // Upgrade names follow the XML attribute names, so baseChargeEffectModel and
            // maxChargeEffectModel map onto the shorter field names.
            case "baseChargeEffectModel":                
                _baseChargeEffect = param.UpgradeableValue;
                break;
            case "maxChargeEffectModel":                
                _maxChargeEffect = param.UpgradeableValue;
                break;
            case "chargeSound":
                _chargeSound = param.UpgradeableValue;
                break;
            case "knockbackChance":
                _knockbackChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "aoeDamage":
                _aoeDamage += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "aoeRadius":
                _aoeRadius += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "instaKillChance":
                _instaKillChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            // Each damage bound changes on its own: maxDamage 100 upgraded with "25" becomes 125
            // while minDamage stays where it was.
            case "maxDamage":
                _maxDamage += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "minDamage":
                _minDamage += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "damageForTank":
                _damageForTank += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
        }
    }

    public override BaseWeaponBehaviour InitWeapon(GameObject weaponModel)
    {
        // Each call adds a new component to the model and initialises it with this data.
        RailgunWeaponBehaviour railgunWeaponBehaviour = weaponModel.AddComponent<RailgunWeaponBehaviour>();
        railgunWeaponBehaviour.Init(this);
        return railgunWeaponBehaviour;
    }

    public override bool IsBureau()
    {
        // Reports true unconditionally.
        return true;
    }
}
