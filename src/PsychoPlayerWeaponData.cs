/*
 * Extends the player weapon data with values for the psycho weapon: confuse and surrender chances,
 * area of effect, a grenade-drop chance and damage, and a two-point damage falloff, all read from
 * an optional shooterDescription child node. Upgrade first lets the base class apply the
 * parameter, then adds to its own numbers or replaces the looped-animation flag. InitWeapon
 * attaches a PsychoWeaponBehaviour that is given this data object, and GetDamage turns a range
 * into damage by interpolating between the two points.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

public class PsychoPlayerWeaponData : PlayerWeaponData
{
    private float _confuseDuration;
    private float _confuseChance;
    private float _surrenderChance;
    private float _aoe;
    private float _grenadeDropChance;
    private float _grenadeDropDamage;
    private float _damage1;
    private float _damage2;
    private float _range1;
    private float _range2;
    /// <summary>
    /// Starts at -1 and stays so when there is no shooterDescription node.
    /// </summary>
    private int _grenadeDropKilledMessageId = -1;

    /// <summary>
    /// Starts true; Init overwrites it only when shooterDescription exists.
    /// </summary>
    private bool _isLoopedAnimation = true;
    public float ConfuseDuration { get { return _confuseDuration;}}
    public float ConfuseChance { get {return _confuseChance;} }
    public float SurrenderChance { get { return _surrenderChance; }}
    public float AOE {get { return _aoe; }}
    public float GrenadeDropChance { get{ return _grenadeDropChance; } }
    public float GrenadeDropDamage { get{ return _grenadeDropDamage; } }
    public int GrenadeDropKilledMessageId { get { return _grenadeDropKilledMessageId; } } 
    public float Damage1 { get{ return _damage1; } }
    public float Damage2 { get{ return _damage2; } }
    public float Range1 { get{ return _range1; } }
    public float Range2 { get{ return _range2; } }
    public bool IsLoopedAnimation { get { return _isLoopedAnimation; } }

    public override void Init(XmlNode node)
    {
        // Base settings load first, so they are set even when shooterDescription is absent and
        // every field below keeps its initial value.
        base.Init(node);
        XmlNode shooterDescriptionNode = node.SelectSingleNode("shooterDescription");
        if (shooterDescriptionNode != null)
        {
            // Each number passes 0 as its default.
            _confuseChance = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "confuseChance", 0);
            _confuseDuration = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "confuseDuration", 0);
            _aoe = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "aoe", 0);
            _grenadeDropChance = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "grenadeDropChance", 0);
            _grenadeDropDamage = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "grenadeDropDamage", 0);
            _surrenderChance = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "surrenderChance", 0);
            _damage1 = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "damage1", 0);
            _damage2 = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "damage2", 0);
            _range1 = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "range1", 0);
            _range2 = XmlHelper.GetFloatAttribute(shooterDescriptionNode, "range2", 0);
            _isLoopedAnimation = XmlHelper.GetBoolAttribute(shooterDescriptionNode, "isLoopedAnimation");
            // The attribute's string key is turned into a numeric message id by the
            // killed-messages manager reached through Singleton.
            _grenadeDropKilledMessageId = Singleton.KilledMessagesManager.GetKilledMessageId(XmlHelper.GetStringAttribute(shooterDescriptionNode, "grenadeDropKilledMessageId"));
        }
    }

    public override void Upgrade(UpgradePoint.UpgradeableParams param)
    {
        // The base class handles the parameter first; names that neither it nor this switch lists
        // are ignored.
        base.Upgrade(param);
        switch (param.Name)
        {
            case "confuseChance":
                _confuseChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "aoe":
                _aoe += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "confuseDuration":
                _confuseDuration += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "grenadeDropChance":
                _grenadeDropChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "grenadeDropDamage":
                _grenadeDropDamage += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "surrenderChance":
                _surrenderChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "isLoopedAnimation":
                // Replaces the flag; bool.Parse throws on anything other than true or false text.
                _isLoopedAnimation = bool.Parse(param.UpgradeableValue);
                break;
            case "damage1":
                _damage1 += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "damage2":
                _damage2 += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "range1":
                _range1 += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
            case "range2":
                _range2 += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
                break;
        }
    }

    public override BaseWeaponBehaviour InitWeapon(GameObject weaponModel)
    {
        // Each call adds a new component to the model and hands it this data object.
        PsychoWeaponBehaviour psychoWeaponBehaviour = weaponModel.AddComponent<PsychoWeaponBehaviour>();
        psychoWeaponBehaviour.Init(this);
        return psychoWeaponBehaviour;
    }

    /// <summary>
    /// Damage moves linearly from Damage1 at Range1 to Damage2 at Range2, with the range clamped to
    /// that span: Range1 10, Range2 30, Damage1 100, Damage2 40 and range 20 give t = 0.5 and
    /// damage 70; range 5 gives 100 and range 50 gives 40.
    /// </summary>
    public override float GetDamage(float range)
    {
        if (Range2 > Range1)
        {
            return Mathf.Lerp(Damage1, Damage2, (Mathf.Clamp(range, Range1, Range2) - Range1)/(Range2 - Range1));
        }

        // When Range2 is not above Range1 there is no span to divide by, so the flat Damage1 is
        // returned.
        return Damage1;
    }

    public override bool IsBureau()
    {
        // Reports true unconditionally, whereas the shooter data decides by its weapon type.
        return true;
    }
}
