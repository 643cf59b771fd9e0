/*
 * Freeze weapon data built on PlayerWeaponData. It keeps freeze chances and duration, an area
 * value, its own range/damage pairs, tank damage, a headshot coefficient and an animation flag.
 * Init reads them after the base classes have loaded their data, and Upgrade adds to the numeric
 * ones by name. GetDamage uses the same clamped linear blend as the flame weapon, and InitWeapon
 * attaches a FreezeWeaponBehaviour.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

public class FreezePlayerWeaponData : PlayerWeaponData
{
	private float _freezeDuration;

	private float _freezeTankChance;

	private float _freezeChance;

	private float _aoe;

	private float _damage1;

	private float _damage2;

	private float _range1;

	private float _range2;

	private float _damageForTank;

	/// <summary>
	/// As with the flame data, GetHeadShotCoef and GetDamageForTank are not overridden in this
	/// class, so calls through the base type return 1 and 0. This field and _damageForTank are
	/// reachable only through their properties.
	/// </summary>
	private float _headShotCoef = 1f;

	/// <summary>
	/// Stays true only when there is no "shooterDescription" node. Otherwise Init replaces it with
	/// whatever GetBoolAttribute returns.
	/// </summary>
	private bool _isLoopedAnimation = true;

	public float FreezeDuration => _freezeDuration;

	public float FreezeChance => _freezeChance;

	public float FreezeTankChance => _freezeTankChance;

	public float AOE => _aoe;

	public float DamageForTank => _damageForTank;

	public float HeadShotCoef => _headShotCoef;

	public bool IsLoopedAnimation => _isLoopedAnimation;

	public float Damage1 => _damage1;

	public float Damage2 => _damage2;

	public float Range1 => _range1;

	public float Range2 => _range2;

	public override void Init(XmlNode node)
	{
		base.Init(node);
		XmlNode xmlNode = node.SelectSingleNode("shooterDescription");
		if (xmlNode != null)
		{
			_damage1 = XmlHelper.GetFloatAttribute(xmlNode, "damage1", 0f);
			_damage2 = XmlHelper.GetFloatAttribute(xmlNode, "damage2", 0f);
			_range1 = XmlHelper.GetFloatAttribute(xmlNode, "range1", 0f);
			_range2 = XmlHelper.GetFloatAttribute(xmlNode, "range2", 0f);
			_freezeTankChance = XmlHelper.GetFloatAttribute(xmlNode, "freezeTankChance", 0f);
			_freezeChance = XmlHelper.GetFloatAttribute(xmlNode, "freezeChance", 0f);
			_freezeDuration = XmlHelper.GetFloatAttribute(xmlNode, "freezeDuration", 0f);
			_aoe = XmlHelper.GetFloatAttribute(xmlNode, "aoe", 0f);
			// These two attributes are read from the outer weapon node rather than from
			// "shooterDescription", yet only when that child node exists.
			_damageForTank = XmlHelper.GetFloatAttribute(node, "damageForTank", 0f);
			_headShotCoef = XmlHelper.GetFloatAttribute(node, "headShotCoef", 1f);
			_isLoopedAnimation = XmlHelper.GetBoolAttribute(xmlNode, "isLoopedAnimation");
		}
	}

	public override void Upgrade(UpgradePoint.UpgradeableParams param)
	{
		base.Upgrade(param);
		switch (param.Name)
		{
		case "freezeTankChance":
			_freezeTankChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "freezeChance":
			_freezeChance += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "aoe":
			_aoe += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "freezeDuration":
			_freezeDuration += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "damageForTank":
			_damageForTank += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "headShotCoef":
			_headShotCoef += float.Parse(param.UpgradeableValue, CultureInfo.InvariantCulture);
			break;
		case "isLoopedAnimation":
			// Replaces the flag rather than adding to it. bool.Parse accepts "true" or "false" in
			// any letter case and throws on other text.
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
		FreezeWeaponBehaviour freezeWeaponBehaviour = weaponModel.AddComponent<FreezeWeaponBehaviour>();
		freezeWeaponBehaviour.Init(this);
		return freezeWeaponBehaviour;
	}

	/// <summary>
	/// The damage falls off the same way as in FlamePlayerWeaponData. A range below Range1 gets
	/// Damage1, one beyond Range2 gets Damage2, and equal or reversed ranges give Damage1.
	/// </summary>
	public override float GetDamage(float range)
	{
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
