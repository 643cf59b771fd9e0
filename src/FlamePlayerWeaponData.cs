/*
 * Flamethrower data built straight on PlayerWeaponData, so it keeps its own range, damage,
 * tank-damage and headshot fields instead of a shooter sub-object. Init reads these, along with
 * the immolate, confuse and plague values, from "shooterDescription". Upgrade adds to them by
 * name. GetDamage blends between two range/damage pairs, and InitWeapon attaches a
 * FlamethrowerWeaponBehaviour.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

public class FlamePlayerWeaponData : PlayerWeaponData
{
	private float _immolateChance;

	private float _immolateDuration;

	private float _immolateDamage;

	private float _confuseChance;

	private float _confuseDuration;

	private float _aoe;

	private float _immolatePlagueChance;

	private float _immolatePlagueDamage;

	private float _immolatePlagueAOE;

	private float _immolatePlagueDuration;

	/// <summary>
	/// GetDamageForTank and GetHeadShotCoef are not overridden in this class, so calls through the
	/// base type return PlayerWeaponData's 0 and 1. These fields are reachable only through the
	/// DamageForTank and HeadShotCoef properties.
	/// </summary>
	private float _damageForTank;

	private float _range1;

	private float _range2;

	private float _damage1;

	private float _damage2;

	/// <summary>
	/// Starts at 1, and Init also falls back to 1, so a weapon without the attribute keeps a
	/// coefficient of 1 rather than 0.
	/// </summary>
	private float _headShotCoef = 1f;

	/// <summary>
	/// Read from the "IdleShotSound" attribute (capital I), and no Upgrade case changes it.
	/// </summary>
	private string _idleShotSound;

	public float ImmolateChance => _immolateChance;

	public float ImmolateDuration => _immolateDuration;

	public float ImmolateDamage => _immolateDamage;

	public float ConfuseChance => _confuseChance;

	public float ConfuseDuration => _confuseDuration;

	public float AOE => _aoe;

	public float ImmolatePlagueChance => _immolatePlagueChance;

	public float ImmolatePlagueDamage => _immolatePlagueDamage;

	public float ImmolatePlagueAOE => _immolatePlagueAOE;

	public float ImmolatePlagueDuration => _immolatePlagueDuration;

	public float DamageForTank => _damageForTank;

	public float Range1 => _range1;

	public float Range2 => _range2;

	public float Damage1 => _damage1;

	public float Damage2 => _damage2;

	public float HeadShotCoef => _headShotCoef;

	public string IdleSound => _idleShotSound;

	public override void Init(XmlNode node)
	{
		// The base Init loads "baseDescription" and "commonDescription". Every value below stays
		// at its field default when "shooterDescription" is absent.
		base.Init(node);
		XmlNode xmlNode = node.SelectSingleNode("shooterDescription");
		if (xmlNode != null)
		{
			_aoe = XmlHelper.GetFloatAttribute(xmlNode, "aoe", 0f);
			_confuseChance = XmlHelper.GetFloatAttribute(xmlNode, "confuseChance", 0f);
			_confuseDuration = XmlHelper.GetFloatAttribute(xmlNode, "confuseDuration", 0f);
			_immolateChance = XmlHelper.GetFloatAttribute(xmlNode, "immolateChance", 0f);
			_immolateDamage = XmlHelper.GetFloatAttribute(xmlNode, "immolateDamage", 0f);
			_immolateDuration = XmlHelper.GetFloatAttribute(xmlNode, "immolateDuration", 0f);
			_immolatePlagueAOE = XmlHelper.GetFloatAttribute(xmlNode, "immolatePlagueAOE", 0f);
			_immolatePlagueChance = XmlHelper.GetFloatAttribute(xmlNode, "immolatePlagueChance", 0f);
			_immolatePlagueDamage = XmlHelper.GetFloatAttribute(xmlNode, "immolatePlagueDamage", 0f);
			_immolatePlagueDuration = XmlHelper.GetFloatAttribute(xmlNode, "immolatePlagueDuration", 0f);
			_range1 = XmlHelper.GetFloatAttribute(xmlNode, "range1", 0f);
			_range2 = XmlHelper.GetFloatAttribute(xmlNode, "range2", 0f);
			_damage1 = XmlHelper.GetFloatAttribute(xmlNode, "damage1", 0f);
			_damage2 = XmlHelper.GetFloatAttribute(xmlNode, "damage2", 0f);
			_damageForTank = XmlHelper.GetFloatAttribute(xmlNode, "damageForTank", 0f);
			_headShotCoef = XmlHelper.GetFloatAttribute(xmlNode, "headShotCoef", 1f);
			_idleShotSound = XmlHelper.GetStringAttribute(xmlNode, "IdleShotSound");
		}
	}

	/// <summary>
	/// Every case adds the parsed value to the current one, so two upgrades of "damage1" by "5"
	/// raise it by 10. Names without a case, including the idle sound, are left to the base
	/// classes.
	/// </summary>
	public override void Upgrade(UpgradePoint.UpgradeableParams param)
	{
		base.Upgrade(param);
		switch (param.Name)
		{
		case "aoe":
			_aoe += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "confuseChance":
			_confuseChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "confuseDuration":
			_confuseDuration += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "immolateChance":
			_immolateChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "immolateDamage":
			_immolateDamage += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "immolateDuration":
			_immolateDuration += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "immolatePlagueAOE":
			_immolatePlagueAOE += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "immolatePlagueChance":
			_immolatePlagueChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "immolatePlagueDamage":
			_immolatePlagueDamage += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "immolatePlagueDuration":
			_immolatePlagueDuration += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "range1":
			_range1 += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "range2":
			_range2 += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "damage1":
			_damage1 += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "damage2":
			_damage2 += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "damageForTank":
			_damageForTank += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "headShotCoef":
			_headShotCoef += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		}
	}

	public override BaseWeaponBehaviour InitWeapon(GameObject weaponModel)
	{
		FlamethrowerWeaponBehaviour flamethrowerWeaponBehaviour = weaponModel.AddComponent<FlamethrowerWeaponBehaviour>();
		flamethrowerWeaponBehaviour.Init(this);
		return flamethrowerWeaponBehaviour;
	}

	/// <summary>
	/// Damage falls off linearly between Range1 and Range2 and is flat outside that band. With
	/// Range1 10, Range2 30, Damage1 50 and Damage2 20, a range of 25 gives t = (25-10)/(30-10) =
	/// 0.75 and a damage of 50 + (20-50)*0.75 = 27.5. A range of 5 clamps to 10 and gives 50, and a
	/// range of 40 clamps to 30 and gives 20.
	/// </summary>
	public override float GetDamage(float range)
	{
		// Guards the division below: when the two ranges are equal (for example both 0 because the
		// attributes are missing) or reversed, the span would be zero or negative, so Damage1 is
		// returned as is.
		if (Range2 <= Range1)
		{
			return Damage1;
		}
		return Mathf.Lerp(Damage1, Damage2, (Mathf.Clamp(range, Range1, Range2) - Range1) / (Range2 - Range1));
	}

	/// <summary>
	/// True here, as in the other player weapon data that deal damage.
	/// </summary>
	public override bool IsBureau()
	{
		return true;
	}
}
