/*
 * Holds the data for an AI-controlled weapon. Init reads the shared identity fields through
 * BaseWeaponData, then fills two sub-objects from the "commonDescription" and "shooterDescription"
 * child nodes. The many read-only properties forward to those two sub-objects, so they show
 * whatever Init loaded into them. InitWeapon attaches an AIWeaponBehaviour to a model and passes
 * it this object, so Init should run before it for the behaviour to see loaded values. The damage
 * queries return fixed shooter values and do not depend on distance.
 */
using System.Xml;
using UnityEngine;

public class AIHumanWeaponData : BaseWeaponData
{
	/// <summary>
	/// Created with the object, so the forwarding properties never see a null sub-object; if
	/// "commonDescription" is absent, it simply stays as newly constructed.
	/// </summary>
	private CommonSubWeaponData _commonSubWeaponData = new CommonSubWeaponData();

	private ShooterSubWeaponData _shooterSubWeaponData = new ShooterSubWeaponData();

	/// <summary>
	/// Writes through to the common sub-object, so the new clip size is what every later reader of
	/// that sub-object gets.
	/// </summary>
	public void SetClipSize(int newClipSize)
	{
		_commonSubWeaponData.SetClipSize(newClipSize);
	}

	public string ScopeModel => _commonSubWeaponData.ScopeModel;

	public bool HidePlayerInScope => _commonSubWeaponData.HidePlayerInScope;

	public string CrosshairModel => _commonSubWeaponData.CrosshairModel;

	public float PhoneFOVInScope => _commonSubWeaponData.PhoneFOVInScope;

	public float TabletFOVInScope => _commonSubWeaponData.TabletFOVInScope;

	public string ProjectileModel => _commonSubWeaponData.ProjectileModel;

	public bool SpawnProjectileFromCamera => _commonSubWeaponData.SpawnProjectileFromCamera;

	public float ReloadTime => _commonSubWeaponData.ReloadTime;

	public float WeightDifficult => _commonSubWeaponData.WeightDifficult;

	public EDamageType DamageType => _commonSubWeaponData.DamageType;

	public ERecoilAnimationType RecoilAnimationType => _commonSubWeaponData.RecoilAnimationType;

	public string FireDummyName => _commonSubWeaponData.FireDummyName;

	public string FaceFlash => _commonSubWeaponData.FaceFlash;

	public float SideEffectRate => _commonSubWeaponData.SideEffectRate;

	public float SideEffectLength => _commonSubWeaponData.SideEffectLength;

	public float FirstEffectRate => _commonSubWeaponData.FirstEffectRate;

	public float DecreaseDamageWhileUnderEffect => _commonSubWeaponData.DecreaseDamageWhileUnderEffect;

	public string ShootingEffectDummyName => _commonSubWeaponData.ShootingEffectDummyName;

	public string ShootingEffectModel => _commonSubWeaponData.ShootingEffectModel;

	public string ExhaustDummyName => _commonSubWeaponData.ExhaustDummyName;

	public string ExhaustEffectDummyName => _commonSubWeaponData.ExhaustEffectDummyName;

	public string ExhaustEffectModel => _commonSubWeaponData.ExhaustEffectModel;

	public string MuzzleFlashModelName => _commonSubWeaponData.MuzzleFlashModelName;

	public float MuzzleFlashScale => _commonSubWeaponData.MuzzleFlashScale;

	public string ShotSoundPath => _commonSubWeaponData.ShotSoundPath;

	public string SpecialShootingSound => _commonSubWeaponData.SpecialShootingSound;

	public string ReloadSoundPath => _commonSubWeaponData.ReloadSoundPath;

	public float DelayAfterStopShooting => _commonSubWeaponData.DelayAfterStopShooting;

	/// <summary>
	/// From here on, the properties come from the shooter sub-object, which "shooterDescription"
	/// fills.
	/// </summary>
	public float DistortTime => _shooterSubWeaponData.DistortTime;

	public int BulletsPerShoot => _shooterSubWeaponData.BulletsPerShoot;

	public float DamageForTank => _shooterSubWeaponData.DamageForTank;

	public float Range1 => _shooterSubWeaponData.Range1;

	public float Range2 => _shooterSubWeaponData.Range2;

	public float Damage1 => _shooterSubWeaponData.Damage1;

	public float Damage2 => _shooterSubWeaponData.Damage2;

	public float HeadShotCoef => _shooterSubWeaponData.HeadShotCoef;

	public int FireRate => _shooterSubWeaponData.FireRate;

	public WeaponAccuracy WeaponAccuracy => _shooterSubWeaponData.WeaponAccuracy;

	public bool IsAutomatic => _shooterSubWeaponData.IsAutomatic;

	public bool IsLoopedAnimation => _shooterSubWeaponData.IsLoopedAnimation;

	/// <summary>
	/// The base call comes first so that the identity fields from "baseDescription" are set. Each
	/// child node is optional, and a missing one leaves its sub-object untouched.
	/// </summary>
	public override void Init(XmlNode node)
	{
		base.Init(node);
		XmlNode xmlNode = node.SelectSingleNode("commonDescription");
		if (xmlNode != null)
		{
			_commonSubWeaponData.Init(xmlNode);
		}
		XmlNode xmlNode2 = node.SelectSingleNode("shooterDescription");
		if (xmlNode2 != null)
		{
			_shooterSubWeaponData.Init(xmlNode2);
		}
	}

	/// <summary>
	/// AddComponent adds a new component on each call, so calling this twice on one model leaves
	/// two behaviours on it.
	/// </summary>
	public override BaseWeaponBehaviour InitWeapon(GameObject weaponModel)
	{
		AIWeaponBehaviour aIWeaponBehaviour = weaponModel.AddComponent<AIWeaponBehaviour>();
		aIWeaponBehaviour.Init(this);
		return aIWeaponBehaviour;
	}

	/// <summary>
	/// The range argument is not used: a target at 5 units and one at 500 both get Damage1, and
	/// Range1, Range2 and Damage2 play no part here.
	/// </summary>
	public override float GetDamage(float range)
	{
		return Damage1;
	}

	public override float GetDamageForTank()
	{
		return DamageForTank;
	}

	public override float GetHeadShotCoef()
	{
		return HeadShotCoef;
	}

	/// <summary>
	/// Returns false for AI weapons, where the player weapon classes in this set that deal damage
	/// return true.
	/// </summary>
	public override bool IsBureau()
	{
		return false;
	}
}
