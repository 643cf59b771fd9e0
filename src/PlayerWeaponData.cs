/*
 * Base for player-owned weapons. It joins the BaseWeaponData identity fields with a shop
 * sub-object (GUI stats, purchase, equip and discovery state, prefab names) and a common
 * sub-object (clip, scope, effects, sounds), and it exposes both through forwarding members. Init
 * runs the base first so that Id is known before the shop sub-object is initialised with it.
 * Upgrade passes each parameter to the base, the shop sub-object and the common sub-object in
 * turn, so one name can change several of them. The behaviour and damage members give neutral
 * results (null, 0, 1, false) that subclasses override.
 */
using System.Xml;
using UnityEngine;

public class PlayerWeaponData : BaseWeaponData
{
	/// <summary>
	/// Both sub-objects are created with this object and never replaced, so the forwarding members
	/// never see null.
	/// </summary>
	private ShopSubWeaponData _shopSubWeaponData = new ShopSubWeaponData();

	private CommonSubWeaponData _commonSubWeaponData = new CommonSubWeaponData();

	public ShopSubWeaponData ShopSubWeaponData => _shopSubWeaponData;

	public CommonSubWeaponData CommonSubWeaponData => _commonSubWeaponData;

	public int GUIAccuracy => _shopSubWeaponData.GUIAccuracy;

	public int GUIPower => _shopSubWeaponData.GUIPower;

	public int GUIMaxPower => _shopSubWeaponData.GUIMaxPower;

	public int GUIDamage => _shopSubWeaponData.GUIDamage;

	public int GUIClipSize => _shopSubWeaponData.GUIClipSize;

	public int GUIFireRate => _shopSubWeaponData.GUIFireRate;

	public int GUIRange => _shopSubWeaponData.GUIRange;

	public bool Purchased => _shopSubWeaponData.Purchased;

	public bool Equiped => _shopSubWeaponData.Equiped;

	public string FullPrefab => _shopSubWeaponData.FullPrefab;

	public string ReducedPrefab => _shopSubWeaponData.ReducedPrefab;

	public string StorePrefab => _shopSubWeaponData.StorePrefab;

	public string HUDPrefab => _shopSubWeaponData.HUDPrefab;

	/// <summary>
	/// Reads and writes go straight to the shop sub-object, which holds the only copy of this flag.
	/// </summary>
	public bool PretendEquipped
	{
		get
		{
			return _shopSubWeaponData.PretendEquipped;
		}
		set
		{
			_shopSubWeaponData.PretendEquipped = value;
		}
	}

	/// <summary>
	/// Setting this property replaces the delegate that the shop sub-object holds, and using += on
	/// it reads, combines and writes that delegate back.
	/// </summary>
	public GUIUtils.OnEquipStateChangedDelegate OnEquipStateChanged
	{
		get
		{
			return _shopSubWeaponData.OnEquipStateChanged;
		}
		set
		{
			_shopSubWeaponData.OnEquipStateChanged = value;
		}
	}

	public void SetEquiped(bool equiped)
	{
		_shopSubWeaponData.SetEquiped(equiped);
	}

	/// <summary>
	/// Passes Id, so this relies on Init having run; before that, Id is 0.
	/// </summary>
	public void Purchase()
	{
		_shopSubWeaponData.Purchase(Id);
	}

	public void ResetPurchaseEquip()
	{
		_shopSubWeaponData.ResetPurchaseEquip();
	}

	public bool IsDiscover()
	{
		return _shopSubWeaponData.IsDiscover();
	}

	/// <summary>
	/// Like Purchase, it relies on Id having been set by Init.
	/// </summary>
	public void Discover()
	{
		_shopSubWeaponData.Discover(Id);
	}

	public WeaponClip WeaponClip => _commonSubWeaponData.WeaponClip;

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

	public override void Init(XmlNode node)
	{
		base.Init(node);
		XmlNode xmlNode = node.SelectSingleNode("baseDescription");
		if (xmlNode != null)
		{
			// Id was set by base.Init from this same "baseDescription" node just before this call.
			_shopSubWeaponData.Init(Id, xmlNode);
		}
		XmlNode xmlNode2 = node.SelectSingleNode("commonDescription");
		if (xmlNode2 != null)
		{
			_commonSubWeaponData.Init(xmlNode2);
		}
	}

	public override void Upgrade(UpgradePoint.UpgradeableParams param)
	{
		// The base handles "model", and the two sub-objects then see the same parameter, so one
		// name can change more than one of them.
		base.Upgrade(param);
		_shopSubWeaponData.Upgrade(param);
		_commonSubWeaponData.Upgrade(param);
	}

	/// <summary>
	/// No behaviour is attached here; the weapon subclasses override this to add their own
	/// component.
	/// </summary>
	public override BaseWeaponBehaviour InitWeapon(GameObject weaponModel)
	{
		return null;
	}

	public override float GetDamage(float range)
	{
		return 0f;
	}

	public override float GetDamageForTank()
	{
		return 0f;
	}

	/// <summary>
	/// 1 rather than 0, so weapon data that does not override this keeps a coefficient of 1.
	/// </summary>
	public override float GetHeadShotCoef()
	{
		return 1f;
	}

	/// <summary>
	/// False unless a subclass overrides it, as the flame, freeze and anti-gravity data do.
	/// </summary>
	public override bool IsBureau()
	{
		return false;
	}
}
