/*
 * Scene singleton that owns the player's active weapon behaviour. It builds weapons from weapon
 * data through WeaponFactory, moves ten shooting, charging, reload, scope, cover and distort
 * message subscriptions from the outgoing behaviour to the new one, and announces each install. On
 * Start it reloads the carried weapons and may pick a trial, top-secret or quadzooka weapon for
 * the loaded level before installing the default weapon. Several static accessors read the
 * instance without a null check, so they need the component to exist.
 */
using UnityEngine;
using Progress;

public class PlayerWeaponRoot : MonoBehaviour
{
	/// <summary>
	/// True when the current behaviour came from WeaponFactory and must be killed on replacement;
	/// false when it was passed in and only needs unsubscribing.
	/// </summary>
	bool _weaponIsGenerated = false;
	PlayerWeaponData _currentWeapon = null;
	
	PlayerWeaponBehaviour _currentWeaponBehaviour = null;	
	bool _isAdditionalWeapon = false;
	PlayerWeaponData 	  _trialWeapon = null;
	public static string TrialWeaponName {get; private set;}
	
	bool _usingQuadzookas = false;
	PlayerWeaponData _topSecretWeapon = null;
	
	public static bool IsCurrentWeapon(PlayerWeaponData weapon)
	{
		// Compares by Id, so any data object with the same Id counts; this needs a weapon
		// installed from data first.
		return Instance._currentWeapon.Id == weapon.Id;
	}
	
	static PlayerWeaponRoot _instance = null;
	public static PlayerWeaponRoot Instance { get { return _instance; } }
	public static bool Exists { get { return _instance != null; } }
	
	void OnDestroy()
	{
		// Clearing the reference lets Exists and the null-checking accessors report absence after
		// the component is destroyed.
		_instance = null;
	}
	
	public static PlayerWeaponBehaviour CurrentWeaponBehaviour { get { return Instance._currentWeaponBehaviour; } }
	public static bool IsAdditionalWeapon { get { return Instance != null ? Instance._isAdditionalWeapon : false; } }
	
	public static void InstallNextBackpackWeapon()
	{
		if (_instance)
			Instance.InstallWeapon(Singleton.PlayerData.CurrentWeapon);
	}
	
	public static void InstallDefaultWeapon()
	{
		if (_instance)
		{
			// A trial weapon, when the level set one, replaces the backpack's current weapon as
			// the default.
			if (!IsUsingTrialWeapon)
				Instance.InstallWeapon(Singleton.PlayerData.CurrentWeapon);
			else
				Instance.InstallWeapon(Instance._trialWeapon);
		}
	}
	
	public static PlayerWeaponData SpecialWeapon
	{
		get
		{
			if (_instance != null)
				return _instance._trialWeapon;
			else
				return null;
		}
	}
	
	public static bool IsUsingTrialWeapon 
	{ 
		get
		{
			return _instance._trialWeapon != null;
		}
	}
	
	public static bool IsUsingTrialWeaponQuadzooka 
	{ 
		get
		{
			return _instance._usingQuadzookas;
		}
	}
	
	public static bool IsUsingTopSecretWeapon 
	{ 
		get
		{
			return _instance._topSecretWeapon != null;
		}
	}
	
	void Awake()
	{
		_instance = this;
		_weaponIsGenerated = false;
	}
	
	void Start()
	{
		// Falls back to the primary weapon when the current one is not on hand.
		if (!Singleton.PlayerData.IsCurrentWeaponOnHand())
			Singleton.PlayerData.CurrentWeapon = Singleton.PlayerData.PrimaryWeapon;
		
		// Reloads weapon slots 0 through 4, then the turrets and the quadzooka, so each one starts
		// the level reloaded.
		for (int i = 0; i < 5; i++)
		{
			PlayerWeaponData wp = Singleton.PlayerData.GetWeapon(i);
			if (wp != null)
				wp.WeaponClip.Reload();
		}
		if (Singleton.PlayerData.PrimaryTurret != null) 	Singleton.PlayerData.PrimaryTurret.WeaponClip.Reload();
		if (Singleton.PlayerData.SecondaryTurret != null)	Singleton.PlayerData.SecondaryTurret.WeaponClip.Reload();
		if (Singleton.PlayerData.QuadzookaWeapon != null)	Singleton.PlayerData.QuadzookaWeapon.WeaponClip.Reload();
		
		// Must run before InstallDefaultWeapon, which reads _trialWeapon to choose what to
		// install.
		InitTrialWeapon();
		
		InstallDefaultWeapon();
	}
	
	void InitTrialWeapon()
	{
		_trialWeapon = null;
		_topSecretWeapon = null;
		_usingQuadzookas = false;
		
		LevelBuilderUtility.LevelDescription levelDescr = LevelRoot.LoadedLevelDescription;
		if (levelDescr != null)
		{
			LevelProgressionInformation progress = Singleton.LevelProgression.GetPassedByName(levelDescr.levelName);
			
			// The trial weapon applies only while the level is not passed, and the top-secret
			// weapon only while the stored mission flag for this level is false.
			if ((levelDescr.levelInfo.IdTrialWeapon != null && progress == null) ||
				(levelDescr.levelInfo.IdTopSecretWeapon != null && !StorageHelper.ReadBool(string.Format("IsPlayingTopSecretMission." + levelDescr.levelName, new object[0]), false)))
			{
				// The item is looked up by either id. Only a weapon not yet available for
				// equipment becomes the special weapon; otherwise the quadzooka cast below is
				// tried, and any other item leaves everything unset.
				ShopConfigItem shopItem = Singleton.ShopData.shopConfig.items.Find(it => { return it.id == levelDescr.levelInfo.IdTrialWeapon || it.id == levelDescr.levelInfo.IdTopSecretWeapon; });
				
				WeaponShopItem weaponItem = shopItem as WeaponShopItem;
				if (weaponItem != null && !weaponItem.IsAvailableForEquipment())
				{
					_trialWeapon = weaponItem.Weapon;
					// A top-secret weapon fills both fields, so IsUsingTrialWeapon is also true
					// for it.
					if (levelDescr.levelInfo.IdTopSecretWeapon != null)
						_topSecretWeapon = weaponItem.Weapon;
					TrialWeaponName = weaponItem.LocalizatedName;
					_trialWeapon.WeaponClip.Reload();
				}
				else
				{
					QuadzookaShopItem quadzookaItem = shopItem as QuadzookaShopItem;
					if (quadzookaItem != null)
					{
						// Only the flag and the name are set; _trialWeapon stays null, so the
						// default install keeps the current weapon.
						_usingQuadzookas = true;
						TrialWeaponName = quadzookaItem.LocalizatedName;
						Singleton.PlayerData.QuadzookaWeapon.WeaponClip.Reload();
					}
				}
			}
		}
	}
	
	public static void InstallAdditionalWeapon(PlayerWeaponBehaviour weapon, bool generated)
	{
		if (_instance)
		{
			_instance.InstallWeapon(weapon);
			// These flags are set after InstallWeapon, which resets _isAdditionalWeapon. generated
			// decides whether the next install kills this behaviour or only unsubscribes it.
			_instance._isAdditionalWeapon = true;
			_instance._weaponIsGenerated = generated;
		}
	}
	
	void InstallWeapon(PlayerWeaponBehaviour weapon)
	{
		_isAdditionalWeapon = false;
		
		// The outgoing behaviour is handled according to the flag from its own install: a
		// generated one goes back to WeaponFactory, while any other one is unsubscribed from the
		// ten messages.
		if (_weaponIsGenerated && _currentWeaponBehaviour != null)
			WeaponFactory.Kill(_currentWeaponBehaviour);
		if (!_weaponIsGenerated && _currentWeaponBehaviour != null)
		{
			GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerStartShooting, _currentWeaponBehaviour);
			GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerEndShooting, _currentWeaponBehaviour);
			GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerStartCharging, _currentWeaponBehaviour);
			GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerEndCharging, _currentWeaponBehaviour);
			GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerStartReloadWeapon, _currentWeaponBehaviour);
			GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerCompleteReloadWeapon, _currentWeaponBehaviour);
			GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerEnterScope, _currentWeaponBehaviour);
			GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerLeaveScope, _currentWeaponBehaviour);
			GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerExitCover, _currentWeaponBehaviour);
			GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerStartDistortWeapon, _currentWeaponBehaviour);
		}

		_currentWeaponBehaviour = weapon;
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerStartShooting, _currentWeaponBehaviour);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerEndShooting, _currentWeaponBehaviour);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerStartCharging, _currentWeaponBehaviour);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerEndCharging, _currentWeaponBehaviour);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerStartReloadWeapon, _currentWeaponBehaviour);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerCompleteReloadWeapon, _currentWeaponBehaviour);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerEnterScope, _currentWeaponBehaviour);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerLeaveScope, _currentWeaponBehaviour);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerExitCover, _currentWeaponBehaviour);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerStartDistortWeapon, _currentWeaponBehaviour);
		GameMessenger.Send(GameMessenger.Messages.WeaponInstalled, _currentWeaponBehaviour);
	}
	
	void InstallWeapon(PlayerWeaponData weaponData)
	{		
		PlayerWeaponBehaviour weapon = WeaponFactory.Create(weaponData) as PlayerWeaponBehaviour;
		InstallWeapon(weapon);
		// The flag is set only after the install, so the outgoing behaviour was handled with the
		// previous value.
		_currentWeapon = weaponData;
		_weaponIsGenerated = true;
	}
	
	
	public static float GetClipSizeCurWeapon()
	{
		// Returns 0 when there is no instance, no behaviour or no clip.
		if (_instance == null || _instance._currentWeaponBehaviour == null || _instance._currentWeaponBehaviour.CommonSubWeaponData.WeaponClip == null)
		{
			return 0f;
		}

		return _instance._currentWeaponBehaviour.CommonSubWeaponData.WeaponClip.ClipSize;
	}
	
	public static float GetBulletsInClipCurWeapon()
	{
		if (_instance == null || _instance._currentWeaponBehaviour == null || _instance._currentWeaponBehaviour.CommonSubWeaponData.WeaponClip == null)
		{
			return 0f;
		}

		return _instance._currentWeaponBehaviour.CommonSubWeaponData.WeaponClip.BulletsInClip;
	}


	public static bool IsClipFullCurWeapon()
	{
		if (_instance == null || _instance._currentWeaponBehaviour == null || _instance._currentWeaponBehaviour.CommonSubWeaponData.WeaponClip == null)
		{
			return false;
		}

		return _instance._currentWeaponBehaviour.CommonSubWeaponData.WeaponClip.IsClipFull;
	}
	

	public static bool IsClipEmptyCurWeapon()
	{
		if (_instance == null || _instance._currentWeaponBehaviour == null || _instance._currentWeaponBehaviour.CommonSubWeaponData.WeaponClip == null)
		{
			// When nothing is known both clip checks return false, so "not full" does not imply
			// "not empty".
			return false;
		}

		return _instance._currentWeaponBehaviour.CommonSubWeaponData.WeaponClip.IsClipEmpty;
	}

	public static bool IsUsedTankWeapon()
	{
		// Counts only the quadzooka and the rocket launcher; CurrentWeaponBehaviour must be set.
		return (CurrentWeaponBehaviour.WeaponType == WeaponType.QUADZOOKA)
		|| (CurrentWeaponBehaviour.WeaponType == WeaponType.ROCKET_LAUNCHER);
	}
	
	public static bool IsUsedRailWeapon()
	{
		return (CurrentWeaponBehaviour.WeaponType == WeaponType.RAILGUN);
	}
}
