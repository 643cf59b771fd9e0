/*
 * Adds anti-gravity values on top of the shooter player weapon data. Init first lets the base
 * classes load their own data, then reads seven extra floats from "shooterDescription". Upgrade
 * first passes the parameter up the chain, then adds to whichever of the seven fields it names.
 * InitWeapon attaches an AntiGravityWeaponBehaviour to the model and initialises it with this
 * object.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

public class AntiGravityPlayerWeaponData : ShooterPlayerWeaponData
{
	/// <summary>
	/// Each of the seven fields starts at 0. Init passes 0f as the fallback for every one, and if
	/// there is no "shooterDescription" node, all of them stay at 0.
	/// </summary>
	private float _damageBuff;

	private float _aoe;

	private float _secondShotDamage;

	private float _floatDuration;

	private float _floatChance;

	private float _landingDamage;

	private float _hitDamage;

	public float DamageBuff => _damageBuff;

	public float AOE => _aoe;

	public float SecondShotDamage => _secondShotDamage;

	public float floatDuration => _floatDuration;

	public float FloatChance => _floatChance;

	public float LandingDamage => _landingDamage;

	public float HitDamage => _hitDamage;

	public override void Init(XmlNode node)
	{
		// The base Init runs first so that the inherited data is already loaded. The same
		// "shooterDescription" node is then read again here for the extra attributes.
		base.Init(node);
		XmlNode xmlNode = node.SelectSingleNode("shooterDescription");
		if (xmlNode != null)
		{
			_damageBuff = XmlHelper.GetFloatAttribute(xmlNode, "damageBuff", 0f);
			_aoe = XmlHelper.GetFloatAttribute(xmlNode, "aoe", 0f);
			_secondShotDamage = XmlHelper.GetFloatAttribute(xmlNode, "secondShotDamage", 0f);
			_floatDuration = XmlHelper.GetFloatAttribute(xmlNode, "floatDuration", 0f);
			_floatChance = XmlHelper.GetFloatAttribute(xmlNode, "floatChance", 0f);
			_landingDamage = XmlHelper.GetFloatAttribute(xmlNode, "landingDamage", 0f);
			_hitDamage = XmlHelper.GetFloatAttribute(xmlNode, "hitDamage", 0f);
		}
	}

	/// <summary>
	/// Numeric upgrades add to the current value rather than replacing it: a floatChance of 0.2
	/// upgraded by "0.1" becomes 0.3. float.Parse uses the invariant culture and throws on text it
	/// can't read.
	/// </summary>
	public override void Upgrade(UpgradePoint.UpgradeableParams param)
	{
		// The base call handles names such as "model" before this switch runs. A name that matches
		// none of the cases below changes nothing here.
		base.Upgrade(param);
		switch (param.Name)
		{
		case "damageBuff":
			_damageBuff += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "aoe":
			_aoe += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "secondShotDamage":
			_secondShotDamage += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "floatDuration":
			_floatDuration += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "floatChance":
			_floatChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "landingDamage":
			_landingDamage += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "hitDamage":
			_hitDamage += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		}
	}

	public override BaseWeaponBehaviour InitWeapon(GameObject weaponModel)
	{
		// The behaviour is added to the model, then given this object as its data, and the same
		// instance is returned.
		AntiGravityWeaponBehaviour antiGravityWeaponBehaviour = weaponModel.AddComponent<AntiGravityWeaponBehaviour>();
		antiGravityWeaponBehaviour.Init(this);
		return antiGravityWeaponBehaviour;
	}

	/// <summary>
	/// True here, as in the flame and freeze weapon data.
	/// </summary>
	public override bool IsBureau()
	{
		return true;
	}
}
