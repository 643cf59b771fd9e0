/*
 * Keeps the player's persistent profile: currencies, XP and level, the five weapon slots, turrets
 * and armor, consumable counts, powerup stocks, tutorial hint flags and the reward and tuning
 * numbers. The constructor runs Init, which fills tuning values and starting amounts from the
 * Player XML config. LoadSave must run after that, because it overlays stored values on those
 * config defaults and resolves weapon, turret and armor IDs through Singleton.WeaponManager. Most
 * setters follow the same pattern: update the in-memory field, raise the matching change event,
 * and write the value under a "Player." key through StorageManagerCached. The hard currency
 * balance is read from the wallet helper rather than from a local field.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class PlayerDataImpl : PlayerData
{
    /// <summary>
    /// Used as the default when no current weapon ID is stored; if the lookup then yields null,
    /// LoadSave falls back to the primary weapon.
    /// </summary>
    const int INVALID_WEAPON_ID = -1;

    /// <summary>
    /// Rating and tutorial hint flags. Each setter writes its flag to storage straight away, and
    /// LoadSave reads all of them back.
    /// </summary>
    bool _gamerated;
    bool _showedHintChangeCover;
    bool _showedHintChangeCover2;
    bool _showedHintUseMedKit;
    bool _showedHintTankBazooka;
    bool _showedHintTankGrenade;

    /// <summary>
    /// Maps an armor ID to its remaining uses. It stays null until LoadSave builds it from stored
    /// XML or as an empty map, so armor methods need LoadSave to have run first.
    /// </summary>
    XmlDictionary<int, int> _armors;
    /// <summary>
    /// The default ID comes from config; the current ID comes from storage and falls back to the
    /// default. CurrentArmor only honours the current ID while it has uses left.
    /// </summary>
    int _defaultArmorId;
    int _currentArmorId;

    /// <summary>
    /// Each slot field backs a property that also updates its _xxxWeaponId, the equip flag and the
    /// matching entry in _playerWeapons.
    /// </summary>
    PlayerWeaponData _primaryWeapon;
    PlayerWeaponData _secondaryWeapon;
    PlayerWeaponData _thirdWeapon;
    PlayerWeaponData _fourthWeapon;
    PlayerWeaponData _fifthWeapon;
    /// <summary>
    /// The weapon in hand. It can be a weapon that sits in none of the five slots, which
    /// IsCurrentWeaponOnHand tests for.
    /// </summary>
    PlayerWeaponData _currentWeapon;
    PlayerWeaponData _bazookaWeapon;
    PlayerWeaponData _quadzookaWeapon;
    /// <summary>
    /// Built in Init from the endlessSettings node; only the maximum revive count is set.
    /// </summary>
    EndlessSettings _endlessSettings;

    TurretData _primaryTurret;
    TurretData _secondaryTurret;

    /// <summary>
    /// уровень игрока
    /// </summary>
    private List<float> _levelsXPCost;
    /// <summary>
    /// награда за уровень
    /// </summary>
    List<LevelUPReward> _levelsHCReward;

    /// <summary>
    /// Starts at 5. UnlockWeaponSlot caps it at _MAX_WEAPON_SLOT, and LoadSave replaces it with the
    /// stored value.
    /// </summary>
    int _availableWeaponSlots = 5;

    // Ранее проиграные группы волн
    int _lastPlayedWaveGroup = -1;
    /// <summary>
    /// Fail counter for each wave group, indexed by group number, so callers must keep group
    /// indexes from 0 to 31. Each entry is stored under "Player.WaveGroupFailsCount" followed by
    /// its index.
    /// </summary>
    int[] _waveGroupFailsCount = new int[32];

    // Награды за SC
    float _surrenderingHumanSC;

    /// <summary>
    /// Soft currency paid per kill type, read as floats from the xp node; the kill mission methods
    /// truncate each rate to int before multiplying.
    /// </summary>
    float _killHumanSC;
    float _killHumanHeadshotSC;
    float _killHumanExplosiveSC;

    float _killTankSC;
    float _killAirplaneSC;

    /// <summary>
    /// Endless-mode payout for the first cleared wave, plus the amount added for each further wave.
    /// </summary>
    float _completeFirstWaveInEndlessModeSC;
    float _deltaForAdditionalSCNextWaveSC;

    // Награды за XP
    float _surrenderingHumanXP;

    /// <summary>
    /// XP paid per kill type. GetXPForKillMission returns totals from the truncated rates but adds
    /// XP using the float rates.
    /// </summary>
    float _killHumanXP;
    float _killHumanHeadshotXP;
    float _killHumanExplosiveXP;

    float _killTankXP;
    float _killAirplaneXP;

    float _completeFirstWaveInEndlessModeXP;
    float _deltaForAdditionalXPNextWaveXP;

 

    // multikill
    float _multikillPeriod = 2f;
    /// <summary>
    /// Multikill window and threshold. The initial values are replaced by config values in Init.
    /// </summary>
    int _multikillMinEnemies = 3;

    /// <summary>
    /// Bonus for surrendering humans, read from the count, type and maxRewardPeople attributes of
    /// one config tag.
    /// </summary>
    int _surrenderingHumanRewardCount;
    string _surrenderingHumanRewardType = string.Empty;
    int _surrenderingHumanRewardMaxPeople;

    // initial grant
    List<InitialGrantInfo> _initialGrantInfos;

    /// <summary>
    /// Powerup stock, keyed by powerup and counting how many are held. LoadSave builds each map
    /// with an equality comparer, so equal powerups share one entry.
    /// </summary>
    XmlDictionary<PowerupExtraDamage, int> _damageBoost;
    XmlDictionary<PowerupAirStrike, int> _airStrike;

    float _minHealthForTutorial;
    float _minHealthPercentage;
    float _immortalTimeAfterRevive;
    float _contusionDamageThreshold;

    float _delayAfterStageComplete;
    float _delayResetTarget;

    /// <summary>
    /// Read from config in Init and only exposed through a getter.
    /// </summary>
    int _unlockBureauMissionWin;

    /// <summary>
    /// Slot weapon IDs. Init replaces the primary and secondary IDs with config values, while slots
    /// three to five stay -1 unless storage holds an ID; a slot setter writes -1 when its weapon is
    /// null.
    /// </summary>
    int _primaryWeaponId = 1;
    int _secondaryWeaponId = 2;
    int _thirdWeaponId = -1;
    int _fourthWeaponId = -1;
    int _fifthWeaponId = -1;

    int _bazookaWeaponId = 1;
    int _quadzookaWeaponId = 1;
    
    /// <summary>
    /// Sizes _playerWeapons and caps available slots, so each WeaponSlotIndex value cast to int
    /// must fall between 0 and 4.
    /// </summary>
    const int _MAX_WEAPON_SLOT = 5;
    /// <summary>
    /// Slot array used by GetWeapon, GetWeaponIndex and FindNextWeapon; its length sets the
    /// wrap-around for weapon cycling.
    /// </summary>
    PlayerWeaponData[] _playerWeapons = new PlayerWeaponData[_MAX_WEAPON_SLOT];

    int _primaryTurretId = 14;
    int _secondaryTurretId = 18;

    /// <summary>
    /// Currency and progress values are held in the encrypted wrapper type in memory and cast to
    /// plain int or float when written to storage.
    /// </summary>
    Zenmetor.RuntimeDataProtection.Encrypted<int> _softCurrency = 0; //SC
    /// <summary>
    /// Only used to carry a stored legacy balance into the wallet in LoadSave; after that it holds
    /// no positive amount, and HardCurrency reads the wallet instead.
    /// </summary>
    Zenmetor.RuntimeDataProtection.Encrypted<int> _hardCurrency = 0; //HC
    Zenmetor.RuntimeDataProtection.Encrypted<int> _axisCurrency = 0; //AP
    /// <summary>
    /// Stored under "LastLevelUp", which has no "Player." prefix, and read back with a default of
    /// 1.
    /// </summary>
    int _oldLevel = -1;
    Zenmetor.RuntimeDataProtection.Encrypted<int> _arcadeScore = 0;
    Zenmetor.RuntimeDataProtection.Encrypted<int> _survivalScore = 0;
    Zenmetor.RuntimeDataProtection.Encrypted<int> _survivalScoreForSession = 0;
    Zenmetor.RuntimeDataProtection.Encrypted<int> _survivalScoreForEventSession = 0;
    /// <summary>
    /// Recomputed from XP in the XP setter and clamped to MaxLevel there.
    /// </summary>
    Zenmetor.RuntimeDataProtection.Encrypted<int> _level = 1;
    Zenmetor.RuntimeDataProtection.Encrypted<int> _passedBreakthrough = 0;
    Zenmetor.RuntimeDataProtection.Encrypted<float> _xp = 0f;

    Zenmetor.RuntimeDataProtection.Encrypted<int> _grenadesCount = 0;
    Zenmetor.RuntimeDataProtection.Encrypted<int> _bazookasCount = 0;
    Zenmetor.RuntimeDataProtection.Encrypted<int> _quadzookasAmount = 0;
    Zenmetor.RuntimeDataProtection.Encrypted<int> _currentCampaign = 1;
    Zenmetor.RuntimeDataProtection.Encrypted<int> _medkitsCount = 0;
    /// <summary>
    /// Starting air strike stock from config. LoadSave uses it only when storage has neither the
    /// current nor the older air strike data.
    /// </summary>
    XmlDictionary<PowerupAirStrike, int> _airStrikeStart = new XmlDictionary<PowerupAirStrike, int>();
    Zenmetor.RuntimeDataProtection.Encrypted<int> _revivesAmount = 0;
    Zenmetor.RuntimeDataProtection.Encrypted<int> _informantAmount = 0;
    /// <summary>
    /// Serves as both the upper bound for DeliveryAmount and its default when nothing is stored.
    /// </summary>
    Zenmetor.RuntimeDataProtection.Encrypted<int> _deliveryAmountDefault = 1;
    Zenmetor.RuntimeDataProtection.Encrypted<int> _deliveryAmount = 0;
    Zenmetor.RuntimeDataProtection.Encrypted<int> _campaignsUnlock = 0;
    /// <summary>
    /// Starts at 0, so Init's SetMaxHealth(MaxHealth + config) leaves exactly the config value when
    /// that value is positive.
    /// </summary>
    Zenmetor.RuntimeDataProtection.Encrypted<float> _maxHealth = 0;
    float _healthInMedkit = 100;
    float _freezeTimeoutDestroy = 2f;
    Zenmetor.RuntimeDataProtection.Encrypted<float> _damageReduction = 0;
    ShopConfigGroup _initialPrimaryShopGroup;
    ShopConfigGroup _initialSecondaryShopGroup;
	
	/// <summary>
	/// Read from config; negative values are raised to 0 before being stored as uint.
	/// </summary>
	uint _flurryVideoRewardAmount = 1;

    /// <summary>
    /// Only loads config. Stored progress and equipment are applied later, when LoadSave is called.
    /// </summary>
    public PlayerDataImpl()
    {
        Init();
    }

    public override bool GameRated
    {
        get { return _gamerated; }
        // The flag is written immediately, so it survives to the next LoadSave.
        set
        {
            _gamerated = value;
            StorageManagerCached.WriteCached("Player.GameRated", _gamerated);
        }
    }

    /// <summary>
    /// Adds one slot up to the cap of 5. A call at 5 leaves the count at 5 but still writes it.
    /// </summary>
    public override void UnlockWeaponSlot()
    {
        _availableWeaponSlots++;
        if (_availableWeaponSlots > _MAX_WEAPON_SLOT)
            _availableWeaponSlots = _MAX_WEAPON_SLOT;
        StorageManagerCached.WriteCached("Player.AvailableWeaponSlots", _availableWeaponSlots);
    }

    public override int AvailableWeaponSlots
    {
        get { return _availableWeaponSlots; }
    }

    /// <summary>
    /// The hint setters all store the flag and write it under a key of the same name, which
    /// LoadSave reads back.
    /// </summary>
    public override bool ShowedHintChangeCover
    {
        get { return _showedHintChangeCover; }
        set 
        {
            _showedHintChangeCover = value;
            StorageManagerCached.WriteCached("Player.ShowedHintChangeCover", _showedHintChangeCover);
        }
    }

    public override bool ShowedHintChangeCover2
    {
        get { return _showedHintChangeCover2; }
        set
        {
            _showedHintChangeCover2 = value;
            StorageManagerCached.WriteCached("Player.ShowedHintChangeCover2", _showedHintChangeCover2);
        }
    }

    public override bool ShowedHintUseMedKit
    {
        get { return _showedHintUseMedKit; }
        set 
        {
            _showedHintUseMedKit = value;
            StorageManagerCached.WriteCached("Player.ShowedHintUseMedKit", _showedHintUseMedKit);
        }
    }

    public override bool ShowedHintTankBazooka
    {
        get { return _showedHintTankBazooka; }
        set 
        {
            _showedHintTankBazooka = value;
            StorageManagerCached.WriteCached("Player.ShowedHintTankBazooka", _showedHintTankBazooka);
        }
    }

    /// <summary>
    /// Records which wave group a later IncreaseNumberOfWaveGroupFails will charge, and persists
    /// it.
    /// </summary>
    public override void SetWaveGroupIdx(int waveGroupIdx)
    {
        _lastPlayedWaveGroup = waveGroupIdx;
        StorageManagerCached.WriteCached("Player.LastPlayedWaveGroup", _lastPlayedWaveGroup);
    }

    /// <summary>
    /// Does nothing while no group has been recorded, since -1 is the default. Example: with group
    /// 3 recorded and 4 fails, the counter becomes 5 and is written under
    /// "Player.WaveGroupFailsCount3".
    /// </summary>
    public override void IncreaseNumberOfWaveGroupFails()
    {
        if (_lastPlayedWaveGroup >= 0)
        {
            ++_waveGroupFailsCount[_lastPlayedWaveGroup];
            StorageManagerCached.WriteCached("Player.WaveGroupFailsCount" + _lastPlayedWaveGroup, _waveGroupFailsCount[_lastPlayedWaveGroup]);
        }
    }

    /// <summary>
    /// Finds the first group with exactly 5 fails and returns its index, or -1 if there is none.
    /// Raising that counter to 6 means the same group is not returned by the next call.
    /// </summary>
    public override int Get5WaveGroupFailsIdxAndIncreaseIt()
    {
        for (int i = 0; i < _waveGroupFailsCount.Length; i++)
        {
            if (_waveGroupFailsCount[i] == 5)
            {
                ++_waveGroupFailsCount[i];
                return i;
            }
        }

        return -1;
    }

    public override bool ShowedHintTankGrenade
    {
        get { return _showedHintTankGrenade; }
        set 
        {
            _showedHintTankGrenade = value;
            StorageManagerCached.WriteCached("Player.ShowedHintTankGrenade", _showedHintTankGrenade);
        }
    }

    /// <summary>
    /// Needs four flags; ShowedHintChangeCover2 is not part of this check.
    /// </summary>
    public override bool ShowedAllTutorialHints
    {
        get { return _showedHintChangeCover && _showedHintUseMedKit && _showedHintTankBazooka && _showedHintTankGrenade; }
    }

    /// <summary>
    /// Looked up through ArmorManager on every read, so it reflects the manager's current data.
    /// </summary>
    public override ArmorData DefaultArmor { get { return Singleton.ArmorManager.GetPlayerArmorById(_defaultArmorId); } }

    public override float MultikillPeriod
    {
        get { return _multikillPeriod; }
    }

    public override int MultikillMinEnemies
    {
        get { return _multikillMinEnemies; }
    }

    /// <summary>
    /// Falls back to the default armor when the current ID has no recorded uses or its count is 0.
    /// Example: current ID 7 with 0 uses returns DefaultArmor.
    /// </summary>
    public override ArmorData CurrentArmor { get { return GetArmorUsesCount(_currentArmorId) > 0 ? Singleton.ArmorManager.GetPlayerArmorById(_currentArmorId) : DefaultArmor; } }

    /// <summary>
    /// A known ID gets the new count, floored at 0; an unknown ID is added with the count as given.
    /// The whole map is then written.
    /// </summary>
    public override void SetArmorUsesCount(int id, int count)
    {
        if (_armors.ContainsKey(id))
        {
            _armors[id] = count;
            if (_armors[id] < 0)
                _armors[id] = 0;
        }
        else
        {
            _armors.Add(id, count);
        }

        StorageManagerCached.WriteCachedNoDirty("Player.Armors", _armors);
    }

    /// <summary>
    /// Unknown IDs count as 0 uses, which CurrentArmor treats as unusable.
    /// </summary>
    public override int GetArmorUsesCount(int id)
    {
        if (_armors.ContainsKey(id))
            return _armors[id];               
        return 0;
    }

    /// <summary>
    /// Notifies listeners about the new ID first, then the previous ID if it differs, so both armor
    /// entries can refresh. The ID is stored whether or not anyone is listening, and the uses count
    /// is not checked here.
    /// </summary>
    public override void SetCurrentArmorId(int id)
    {
        int prevArmorId = _currentArmorId;
        _currentArmorId = id;
        if (OnArmorEquipStateChanged != null)
        {
            OnArmorEquipStateChanged(_currentArmorId);
            if (!_currentArmorId.Equals(prevArmorId))
                OnArmorEquipStateChanged(prevArmorId);
        }
        StorageManagerCached.WriteCached("Player.CurrentArmorId", _currentArmorId);
    }

    /// <summary>
    /// Goes through SetCurrentArmorId so the equip-change events still fire for the default and for
    /// the removed armor.
    /// </summary>
    public override void UnequipCurrentArmor()
    {
        SetCurrentArmorId(_defaultArmorId);
    }

    /// <summary>
    /// The order matters. The old weapon is unequipped, then CorrectCurrentWeapon compares it with
    /// the weapon in hand before the field is overwritten, then the new weapon is equipped and its
    /// ID recorded (-1 for null). After that the slot array is mirrored, the event is raised and
    /// the ID is persisted.
    /// </summary>
    public override PlayerWeaponData PrimaryWeapon
    {
        get
        {
            return _primaryWeapon;
        }
        set
        {
            if (_primaryWeapon != null)
                _primaryWeapon.SetEquiped(false);

            // Must run before the field changes, because it needs the outgoing weapon to tell
            // whether the weapon in hand is being replaced.
            CorrectCurrentWeapon(_primaryWeapon, value);

            _primaryWeapon = value;
            if (_primaryWeapon != null)
            {
                _primaryWeapon.SetEquiped(true);
                _primaryWeaponId = _primaryWeapon.Id;
            }
            else
            {
                _primaryWeaponId = -1;
            }

            SetWeaponInternal(_primaryWeapon, (int)WeaponSlotIndex.Primary);

            if (OnPrimaryWeaponChanged != null)
                OnPrimaryWeaponChanged();

            StorageManagerCached.WriteCached("Player.PrimaryWeaponId", _primaryWeaponId);
        }
    }

    /// <summary>
    /// Same sequence as PrimaryWeapon, with its own change event and storage key.
    /// </summary>
    public override PlayerWeaponData SecondaryWeapon
    {
        get
        {
            return _secondaryWeapon;
        }
        set
        {
            if (_secondaryWeapon != null)
                _secondaryWeapon.SetEquiped(false);

            CorrectCurrentWeapon(_secondaryWeapon, value);

            _secondaryWeapon = value;
            if (_secondaryWeapon != null)
            {
                _secondaryWeapon.SetEquiped(true);
                _secondaryWeaponId = _secondaryWeapon.Id;
            }
            else
            {
                _secondaryWeaponId = -1;
            }

            SetWeaponInternal(_secondaryWeapon, (int)WeaponSlotIndex.Secondary);

            if (OnSecondaryWeaponChanged != null)
                OnSecondaryWeaponChanged();

            StorageManagerCached.WriteCached("Player.SecondaryWeaponId", _secondaryWeaponId);
        }
    }

    /// <summary>
    /// Same sequence as the first two slots, but this slot raises no change event.
    /// </summary>
    public override PlayerWeaponData ThirdWeapon
    {
        get
        {
            return _thirdWeapon;
        }
        set
        {
            if (_thirdWeapon != null)
                _thirdWeapon.SetEquiped(false);

            CorrectCurrentWeapon(_thirdWeapon, value);

            _thirdWeapon = value;
            if (_thirdWeapon != null)
            {
                _thirdWeapon.SetEquiped(true);
                _thirdWeaponId = _thirdWeapon.Id;
            }
            else
            {
                _thirdWeaponId = -1;
            }

            SetWeaponInternal(_thirdWeapon, (int)WeaponSlotIndex.Third);

            StorageManagerCached.WriteCached("Player.ThirdWeaponId", _thirdWeaponId);
        }
    }

    /// <summary>
    /// Same sequence as ThirdWeapon, for the fourth slot.
    /// </summary>
    public override PlayerWeaponData FourthWeapon
    {
        get
        {
            return _fourthWeapon;
        }
        set
        {
            if (_fourthWeapon != null)
                _fourthWeapon.SetEquiped(false);

            CorrectCurrentWeapon(_fourthWeapon, value);

            _fourthWeapon = value;
            if (_fourthWeapon != null)
            {
                _fourthWeapon.SetEquiped(true);
                _fourthWeaponId = _fourthWeapon.Id;
            }
            else
            {
                _fourthWeaponId = -1;
            }

            SetWeaponInternal(_fourthWeapon, (int)WeaponSlotIndex.Fourth);

            StorageManagerCached.WriteCached("Player.FourthWeaponId", _fourthWeaponId);
        }
    }

    /// <summary>
    /// Same sequence as ThirdWeapon, for the fifth slot.
    /// </summary>
    public override PlayerWeaponData FifthWeapon
    {
        get
        {
            return _fifthWeapon;
        }
        set
        {
            if (_fifthWeapon != null)
                _fifthWeapon.SetEquiped(false);

            CorrectCurrentWeapon(_fifthWeapon, value);

            _fifthWeapon = value;
            if (_fifthWeapon != null)
            {
                _fifthWeapon.SetEquiped(true);
                _fifthWeaponId = _fifthWeapon.Id;
            }
            else
            {
                _fifthWeaponId = -1;
            }

            SetWeaponInternal(_fifthWeapon, (int)WeaponSlotIndex.Fifth);

            StorageManagerCached.WriteCached("Player.FifthWeaponId", _fifthWeaponId);
        }

		
    }

    /// <summary>
    /// Always the array length of 5, whatever the number of unlocked slots, so cycling visits every
    /// slot index.
    /// </summary>
    int PlayerWeaponsCount { get { return _playerWeapons.Length; } }

    /// <summary>
    /// Writes only the array entry; equip flags, IDs and storage are left to the slot property
    /// setters.
    /// </summary>
    void SetWeaponInternal(PlayerWeaponData weapon, int slotIndex)
    {
        _playerWeapons[slotIndex] = weapon;
    }

    PlayerWeaponData GetWeaponInternal(int slotIndex)
    {
        return _playerWeapons[slotIndex];
    }

    /// <summary>
    /// A special weapon from PlayerWeaponRoot takes over one slot: a rifle replaces the primary
    /// slot and any other type replaces the secondary slot. Example: a special non-rifle makes
    /// GetWeapon(Secondary) return it, while every other index reads the array.
    /// </summary>
    public override PlayerWeaponData GetWeapon(int slotIndex)
    {
        if (PlayerWeaponRoot.SpecialWeapon != null)
        {
            if((PlayerWeaponRoot.SpecialWeapon.Type == WeaponType.RIFLE && slotIndex == (int)WeaponSlotIndex.Primary) ||
                (PlayerWeaponRoot.SpecialWeapon.Type != WeaponType.RIFLE && slotIndex == (int)WeaponSlotIndex.Secondary))
            return PlayerWeaponRoot.SpecialWeapon;
        }

        return GetWeaponInternal(slotIndex);
    }

    /// <summary>
    /// Routes to the slot property so equip, persistence and events apply. An index matching no
    /// slot changes nothing, but the analytics call still runs and reads weapon.Id, so weapon must
    /// not be null.
    /// </summary>
    public override void SetWeapon(PlayerWeaponData weapon, int slotIndex)
    {
        switch (slotIndex)
        {
            case (int)WeaponSlotIndex.Primary:
                PrimaryWeapon = weapon;
                break;
            case (int)WeaponSlotIndex.Secondary:
                SecondaryWeapon = weapon;
                break;
            case (int)WeaponSlotIndex.Third:
                ThirdWeapon = weapon;
                break;
            case (int)WeaponSlotIndex.Fourth:
                FourthWeapon = weapon;
                break;
            case (int)WeaponSlotIndex.Fifth:
                FifthWeapon = weapon;
                break;
            default:
                break;
        }

        // kontagent
        GameAnalyticsKontagent.WeaponEquipped(string.Format("{0}", slotIndex + 1),
            Singleton.WeaponManager.GetShopItemByWeaponId(weapon.Id).id.ToString());
    }

    /// <summary>
    /// A null weapon or one that sits in no slot gives -1, which the overload below treats as
    /// starting before slot 0.
    /// </summary>
    public override PlayerWeaponData FindNextWeapon(PlayerWeaponData weapon)
    {
        return FindNextWeapon(GetWeaponIndex(weapon));
    }

    /// <summary>
    /// Returns the first non-empty slot after slotIndex, wrapping around, with special weapon
    /// overrides applied through GetWeapon.
    /// </summary>
    public override PlayerWeaponData FindNextWeapon(int slotIndex)
    {
        // When there is no slot index and a special weapon is active, the search starts from the
        // slot the special weapon covers, so the next pick is the slot after it.
        if (PlayerWeaponRoot.SpecialWeapon != null && slotIndex < 0)
        {
            if (PlayerWeaponRoot.SpecialWeapon.Type != WeaponType.RIFLE)
                slotIndex = (int)WeaponSlotIndex.Secondary;
            else
                slotIndex = (int)WeaponSlotIndex.Primary;
        }

        // The loop tries slotIndex+1 up to slotIndex+5, modulo 5. Example: from slot 1 with slots
        // 2 to 4 empty, n goes 1, 2, 3 to reach indexes 2, 3, 4, then n=4 reaches slot 0. If every
        // slot is empty the last try lands on slotIndex itself and can return null.
        int n = 0;
        PlayerWeaponData nextWeapon = null;
        do
        {
            n++;
            int candidateIndex = (slotIndex + n) % PlayerWeaponsCount;
            nextWeapon = GetWeapon(candidateIndex);
        }
        while (nextWeapon == null && n < PlayerWeaponsCount);
        return nextWeapon;
    }

    /// <summary>
    /// Matches by Id, not by reference, and returns the first match or -1.
    /// </summary>
    int GetWeaponIndex(PlayerWeaponData weapon)
    {
        if (weapon == null)
            return -1;
        return Array.FindIndex(_playerWeapons, w => w != null && w.Id == weapon.Id);
    }

    /// <summary>
    /// False when the weapon in hand is null or matches no slot by Id.
    /// </summary>
    public override bool IsCurrentWeaponOnHand()
    {
        int weaponIndex = GetWeaponIndex(CurrentWeapon);
        return weaponIndex >= 0;
    }

    /// <summary>
    /// Setting null stores -1. The storage key must stay spelled exactly as LoadSave reads it.
    /// </summary>
    public override PlayerWeaponData CurrentWeapon
    {
        get { return _currentWeapon; }
        set
        {
            _currentWeapon = value;
            int id = _currentWeapon != null ? _currentWeapon.Id : -1;
            StorageManagerCached.WriteCachedNoDirty("Player.CurrentWapondId", id);
        }
    }

    /// <summary>
    /// When the weapon in hand is the one leaving a slot (same Id), the hand switches to the
    /// replacement, which may be null.
    /// </summary>
    void CorrectCurrentWeapon(PlayerWeaponData oldWeapon, PlayerWeaponData newWeapon)
    {
        // Если текущее оружие и заменяемое - одинаковые
        if (CurrentWeapon != null
            && oldWeapon != null
            && CurrentWeapon.Id == oldWeapon.Id)
            CurrentWeapon = newWeapon;
    }

    public override PlayerWeaponData BazookaWeapon
    {
        get { return _bazookaWeapon; }
    }

    public override PlayerWeaponData QuadzookaWeapon
    {
        get { return _quadzookaWeapon; }
    }

    public override EndlessSettings EndlessPlayerSettings
    {
        get
        {
            return _endlessSettings;
        }
    }

    /// <summary>
    /// The new value is dereferenced straight away, so it must not be null. The old turret is
    /// unequipped first, then the new one is equipped, announced and persisted.
    /// </summary>
    public override TurretData PrimaryTurret
    {
        get
        {
            return _primaryTurret;
        }
        set
        {
            if (_primaryTurret != null)
                _primaryTurret.SetEquiped(false);

            _primaryTurret = value;
            _primaryTurret.SetEquiped(true);
            _primaryTurretId = _primaryTurret.Id;

            if (OnPrimaryTurretChanged != null)
                OnPrimaryTurretChanged();

            StorageManagerCached.WriteCached("Player.PrimaryTurretId", _primaryTurretId);
        }
    }

    /// <summary>
    /// Same as PrimaryTurret but raises no change event.
    /// </summary>
    public override TurretData SecondaryTurret
    {
        get
        {
            return _secondaryTurret;
        }
        set
        {
            if (_secondaryTurret != null)
                _secondaryTurret.SetEquiped(false);

            _secondaryTurret = value;

            _secondaryTurret.SetEquiped(true);
            _secondaryTurretId = _secondaryTurret.Id;

            StorageManagerCached.WriteCached("Player.SecondaryTurretId", _secondaryTurretId);
        }
    }

    public override int SoftCurrency
    {
        get { return _softCurrency; }
    }

    /// <summary>
    /// Adds to the local balance, reports analytics, notifies and persists. The wallet helper is
    /// credited only when desc is non-empty.
    /// </summary>
    public override void AddSoftCurrency(int count, string desc, string type)
    {
        _softCurrency += count;
        GameAnalytics.SCEarned(count);
        GameAnalyticsKontagent.EarnedSC(count);
        if (_onCurrencyChanged != null)
            _onCurrencyChanged();
        StorageManagerCached.WriteCached("Player.SoftCurrency", (int)_softCurrency);
        if (!string.IsNullOrEmpty(desc))
            GWalletHelper.AddSoftCurrency(count, type, desc);
    }

    /// <summary>
    /// Floors the local balance at 0. The wallet debit uses the full count and, like the credit,
    /// only happens when desc is non-empty.
    /// </summary>
    public override void ReduceSoftCurrency(int count, string desc, string type = "DEBIT_SC")
    {
        _softCurrency -= count;
        if (_softCurrency < 0)
            _softCurrency = 0;
        if (_onCurrencyChanged != null)
            _onCurrencyChanged();
        StorageManagerCached.WriteCached("Player.SoftCurrency", (int)_softCurrency);
        if (!string.IsNullOrEmpty(desc))
            GWalletHelper.SubtractSoftCurrency(count, type, desc);
    }

    /// <summary>
    /// The live balance comes from the wallet helper, not from _hardCurrency.
    /// </summary>
    public override int HardCurrency
    {
        get { return GWalletHelper.GetBalance(); }
    }

    /// <summary>
    /// A zero amount only raises the change event, with no wallet call and no analytics. Otherwise
    /// the wallet is credited and analytics is chosen by source, with anything not listed reported
    /// as earned HC.
    /// </summary>
    public override void AddHardCurrency(int count, HCSource sourceType, string desc, string type)
    {
        if (count == 0)
        {
            if (_onCurrencyChanged != null)
                _onCurrencyChanged();
            return;
        }                      

        GWalletHelper.AddCurrency(count, type, desc);
        if (sourceType == HCSource.Purchase)
        {
            GameAnalytics.HCReceived(count.ToString());
            GameAnalyticsKontagent.RecievedHC(count);
        }
        else if (sourceType == HCSource.Tapjoy)
        {
            GameAnalytics.TapJoyPointsReceived(count.ToString());
            GameAnalyticsKontagent.TapjoyHC(count);
        }
        else if (sourceType == HCSource.AdColony)
        {
            GameAnalytics.AdColonyPointsReceived(count.ToString());
            GameAnalyticsKontagent.AdColonyHC(count);
        }
        else if(sourceType == HCSource.FlurryAds)
        {
            GameAnalytics.FlurryAdsPointsReceived(count.ToString());
            GameAnalyticsKontagent.FlurryAdsHC(count);
        }
        else
        {
            GameAnalytics.HCEarned(count);
            GameAnalyticsKontagent.EarnedHC(count);
        }
        if (_onCurrencyChanged != null)
            _onCurrencyChanged();
        StorageManagerCached.WriteCached("Player.HardCurrency", (int)_hardCurrency);
    }

    /// <summary>
    /// The wallet helper does the debit; the local field is only written back as it stands.
    /// </summary>
    public override void ReduceHardCurrency(int count, string desc, string type)
    {
        GWalletHelper.SubtractCurrency(count, type, desc);
        if (_onCurrencyChanged != null)
            _onCurrencyChanged();
        StorageManagerCached.WriteCached("Player.HardCurrency", (int)_hardCurrency);
    }

    public override int AxisCurrency
    {
        get { return (int)_axisCurrency; }
    }

    /// <summary>
    /// Adds without a floor, then maps the source to an analytics label. A source not listed in the
    /// switch is reported with an empty label.
    /// </summary>
    public override void AddAxisCurrency(int count, APSource sourceType)
    {
        _axisCurrency += count;

        string source = string.Empty;
        switch (sourceType)
        {
            case APSource.Spy:
                source = "SPY";
                break;

            case APSource.Crate:
                source = "CRATE";
                break;

            case APSource.InitialGrant:
                source = "INIT_GRANT";
                break;

            case APSource.Cheats:
                source = "CHEATS";
                break;

            case APSource.Other:
                source = "OTHER";
                break;
            case APSource.EndlessReward:
                source = "ENDLESS";
                break;
            case APSource.MegaArmor:
                source = "WITH_ARMOR";
                break;
            case APSource.EventReward:
                source = "EVENT_REWARD";
                break;
            case APSource.BonusFromIAP:
                source = "BONUS_FROM_IAP";
                break;
            default:
                break;
        }

        GameAnalyticsKontagent.SinkAP(count, null, source, "Source");
        GameAnalyticsKontagent.RecievedAxisPlans(count, source);

        if (_onCurrencyChanged != null)
            _onCurrencyChanged();

        StorageManagerCached.WriteCached("Player.AxisCurrency", (int)_axisCurrency);
    }

    /// <summary>
    /// Floors the balance at 0 before notifying and persisting.
    /// </summary>
    public override void ReduceAxisCurrency(int count)
    {
        _axisCurrency -= count;
        if (_axisCurrency < 0)
            _axisCurrency = 0;
        if (_onCurrencyChanged != null)
            _onCurrencyChanged();
        StorageManagerCached.WriteCached("Player.AxisCurrency", (int)_axisCurrency);
    }
    //Score
    public override int ArcadeScore
    {
        get
        {
            return _arcadeScore;
        }
        set
        {
            _arcadeScore = Mathf.Clamp(value, 0, 100000000);
           StorageManagerCached.WriteCached("Player.ArcadeScore", (int)_arcadeScore);
        }
    }

    public override int SurvivalScore
    {
        get
        {
            return _survivalScore;
        }
        set
        {
            _survivalScore = Mathf.Clamp(value, 0, 100000000);
           StorageManagerCached.WriteCached("Player.SurvivalScore", (int)_survivalScore);
        }
    }

    /// <summary>
    /// Same clamp as the other scores, but written with the NoDirty variant of the cache write.
    /// </summary>
    public override int SurvivalScoreForSession
    {
        get
        {
            return _survivalScoreForSession;
        }
        set
        {
            _survivalScoreForSession = Mathf.Clamp(value, 0, 100000000);
            StorageManagerCached.WriteCachedNoDirty("Player.SurvivalScoreForSession", (int)_survivalScoreForSession);
        }
    }

    public override int SurvivalScoreForEventSession
    {
        get
        {
            return _survivalScoreForEventSession;
        }
        set
        {
            _survivalScoreForEventSession = Mathf.Clamp(value, 0, 100000000);
            StorageManagerCached.WriteCached("Player.SurvivalScoreForEventSession", (int)_survivalScoreForEventSession);
        }
    }

    public override int OldLevel
    {
        get
        {
            return _oldLevel;
        }
        set
        {
            _oldLevel = value;
            StorageManagerCached.WriteCached("LastLevelUp", _oldLevel);
        }
    }

    /// <summary>
    /// One more than the number of thresholds, because level 1 lies below the first threshold.
    /// Example: 3 thresholds give level 4 as the maximum.
    /// </summary>
    public override int MaxLevel
    {
        get
        {
            return _levelsXPCost.Count + 1;
        }
    }

    public override int Level
    {
        get { return _level; }
    }

    /// <summary>
    /// The field always takes the new value, but it is only persisted and announced when it rises.
    /// Example: going from 3 to 2 sets 2 in memory, with no write and no event.
    /// </summary>
    public override int PassedBreakthrough
    {
        get { return _passedBreakthrough; }
        set
        {
            int oldValue = _passedBreakthrough;
            _passedBreakthrough = value;

            if (_passedBreakthrough <= oldValue)
                return;

            StorageManagerCached.WriteCached("Player.PassedBreakthrough", (int)_passedBreakthrough);

            if (_onBreakthroughChanged != null)
                _onBreakthroughChanged(_passedBreakthrough);
        }
    }

    public override List<LevelUPReward> LevelsHCReward
    {
        get { return _levelsHCReward; }
    }

    /// <summary>
    /// Clamps XP to between 0 and 1,000,000, then caps it at the last threshold, which is the
    /// largest because Init sorts the list; the threshold list must not be empty. Level is then
    /// recomputed. Example: with thresholds 100, 250 and 500, setting 600 stores 500 and level 4.
    /// </summary>
    public override float XP
    {
        get { return _xp; }
        set
        {
            float curXP = _xp;
            _xp = Mathf.Clamp(value, 0f, 1000000);
            if (_xp > _levelsXPCost[_levelsXPCost.Count-1])
            {
                _xp = _levelsXPCost[_levelsXPCost.Count - 1];
            }

            int prevLevel = _level;
            _level = GerLevelForXP();
            
            if (_level > MaxLevel)
            {
                _level = MaxLevel;
            }
            // Fires on any level change, including a drop when XP is lowered. The event receives
            // the XP change after capping, truncated to int, together with the new level.
            if (prevLevel != _level)
            {
                GameAnalyticsKontagent.LevelUpDistributionPrevious(prevLevel);

                if (_onLevelChanged != null)
                    _onLevelChanged((int)(_xp - curXP), _level);
                GameAnalytics.LevelAchieved();
                GameAnalyticsKontagent.LevelUp();
                GameAnalyticsKontagent.LevelUpDistributionAchieved();
            }
            StorageManagerCached.WriteCached("Player.XP", (float)_xp);
            StorageManagerCached.WriteCached("Player.Level", (int)_level);
        }
    }

    /// <summary>
    /// Counts the thresholds at or below XP, plus one, stopping at the first one above it; this
    /// relies on the sorted list. Example: with thresholds 100, 250 and 500, XP 260 gives level 3.
    /// </summary>
    private int GerLevelForXP()
    {
        int lvl = 1;
        foreach (float xp in _levelsXPCost)
        {
            if (_xp < xp)
            {
                break;
            }

            lvl++;
        }

        return lvl;
    }

    /// <summary>
    /// Gives the fraction of the current level band already covered. Example: with thresholds 100
    /// and 250, XP 175 gives (175-100)/(250-100) = 0.5; below the first threshold it is XP divided
    /// by that threshold, and at or beyond the last it is 1.
    /// </summary>
    public override float NextLevelXPPercentage
    {
        get
        {
            for (int i = 0; i < _levelsXPCost.Count; i++)
            {
                if (_levelsXPCost[i] > _xp)
                {
                    if (i == 0)
                    {
                        return _xp / _levelsXPCost[i];
                    }
                    else
                    {
                        return (_xp - _levelsXPCost[i - 1]) / (_levelsXPCost[i] - _levelsXPCost[i - 1]);
                    }
                }
            }

            return 1f;
        }
    }

    /// <summary>
    /// The return value sums count times truncated rate without coeff. The soft currency actually
    /// credited is each category times its rate times coeff, added separately. Example: 4 kills at
    /// rate 10.7 with coeff 2 return 40 and credit 80. Categories with a count of 0 are skipped.
    /// </summary>
    public override int GetSCForKillMission(int killedEnemies, int killedEnemiesHeadshot, int killedEnemiesByExploision, int killedTanks, int killedAirplanes, int surrenderedHumanEnemies, int coeff)
    {
        // Учт баланса /////
        int rewardSC = 0;

        rewardSC += killedEnemies * (int)_killHumanSC;
        if (killedEnemies > 0)
            AddSoftCurrency(killedEnemies * (int)_killHumanSC * coeff, "Kill Enemies", "CREDIT_SC");

        rewardSC += killedEnemiesHeadshot * (int)_killHumanHeadshotSC;
        if (killedEnemiesHeadshot > 0)
            AddSoftCurrency(killedEnemiesHeadshot * (int)_killHumanHeadshotSC * coeff, "Kill Enemies", "CREDIT_SC");

        rewardSC += killedEnemiesByExploision * (int)_killHumanExplosiveSC;
        if (killedEnemiesByExploision > 0)
            AddSoftCurrency(killedEnemiesByExploision * (int)_killHumanExplosiveSC * coeff, "Kill Enemies", "CREDIT_SC");

        rewardSC += killedTanks * (int)_killTankSC;
        if (killedTanks > 0)
            AddSoftCurrency(killedTanks * (int)_killTankSC * coeff, "Kill Enemies", "CREDIT_SC");

        rewardSC += killedAirplanes * (int)_killAirplaneSC;
        if (killedAirplanes > 0)
            AddSoftCurrency(killedAirplanes * (int)_killAirplaneSC * coeff, "Kill Enemies", "CREDIT_SC");

        rewardSC += surrenderedHumanEnemies * (int)_surrenderingHumanSC;
        if (surrenderedHumanEnemies > 0)
            AddSoftCurrency(surrenderedHumanEnemies * (int)_surrenderingHumanSC * coeff, "Kill Enemies", "CREDIT_SC");

        return rewardSC;
    }

    /// <summary>
    /// Returns counts times truncated rates without coeff. Each XP += goes through the XP setter on
    /// its own, so the cap and any level-up event apply per category. Example: 3 kills at rate 2.5
    /// with coeff 2 return 6 and add 15 XP.
    /// </summary>
    public override int GetXPForKillMission(int killedEnemies, int killedEnemiesHeadshot, int killedEnemiesByExploision, int killedTanks, int killedAirplanes, int surrenderedHumanEnemies, int coeff)
    {
        // Учт баланса /////
        int rewardXP = 0;
        rewardXP += killedEnemies * (int)_killHumanXP;
        XP += killedEnemies * _killHumanXP * coeff;

        rewardXP += killedEnemiesHeadshot * (int)_killHumanHeadshotXP;
        XP += killedEnemiesHeadshot * _killHumanHeadshotXP * coeff;

        rewardXP += killedEnemiesByExploision * (int)_killHumanExplosiveXP;
        XP += killedEnemiesByExploision * _killHumanExplosiveXP * coeff;

        rewardXP += killedTanks * (int)_killTankXP;
        XP += killedTanks * _killTankXP * coeff;

        rewardXP += killedAirplanes * (int)_killAirplaneXP;
        XP += killedAirplanes * _killAirplaneXP * coeff;

        // SurrenderingHuman
        rewardXP += surrenderedHumanEnemies * (int)_surrenderingHumanXP;
        XP += surrenderedHumanEnemies * (int)_surrenderingHumanXP * coeff;

        return rewardXP;
    }

    /// <summary>
    /// The first wave pays the base amount and each later wave adds the delta, using truncated
    /// values. Example: base 50 and delta 10 with 4 waves give 50 + 3*10 = 80.
    /// </summary>
    public override int GetXPForEndless(int wavesCount)
    {
        return (int)_completeFirstWaveInEndlessModeXP + (wavesCount - 1) * (int)_deltaForAdditionalXPNextWaveXP;
    }

    public override int GetSCForEndless(int wavesCount)
    {
        return (int)_completeFirstWaveInEndlessModeSC + (wavesCount - 1) * (int)_deltaForAdditionalSCNextWaveSC;
    }

    /// <summary>
    /// Credits the same amount GetSCForEndless computes for the same wave count.
    /// </summary>
    public override void AddSCForCompletedWavesInEndlessMode(int wavesCount)
    {
        AddSoftCurrency((int)_completeFirstWaveInEndlessModeSC + (wavesCount - 1) * (int)_deltaForAdditionalSCNextWaveSC, "Completed Waves in EndlessMode", "CREDIT_SC");
    }

    /// <summary>
    /// Uses the float values without truncation, so fractional rates can give a little more than
    /// GetXPForEndless reports.
    /// </summary>
    public override void AddXPForCompletedWavesInEndlessMode(int wavesCount)
    {
        XP += _completeFirstWaveInEndlessModeXP + (wavesCount - 1) * _deltaForAdditionalXPNextWaveXP;
    }

    public override int SurrenderingHumanRewardCount { get { return _surrenderingHumanRewardCount; } }
    public override string SurrenderingHumanRewardType { get { return _surrenderingHumanRewardType; } }

    public override int SurrenderingHumanRewardMaxPeople { get { return _surrenderingHumanRewardMaxPeople; } }

    public override List<InitialGrantInfo> InitialGrantsInfo { get { return _initialGrantInfos; } }

    /// <summary>
    /// The analytics delta is taken against the old count before clamping. Example: going from 3 to
    /// 5 reports 2 received, and going from 3 to 1 reports 2 used. The stored count is then floored
    /// at 0.
    /// </summary>
    public override int GrenadesAmount
    {
        get { return _grenadesCount; }
        set
        {
            int delta = value - _grenadesCount;
            if (delta > 0)
                GameAnalyticsKontagent.RecievedGrenades(delta);
            else if (delta < 0)
                GameAnalyticsKontagent.UsedGrenades(-delta);

            _grenadesCount = value;
            if (_grenadesCount < 0)
                _grenadesCount = 0;

            if (_onGrenadesAmountChanged != null)
                _onGrenadesAmountChanged();
            StorageManagerCached.WriteCachedNoDirty("Player.GrenadesAmount", (int)_grenadesCount);
        }
    }

    /// <summary>
    /// Floored at 0, announced, then persisted.
    /// </summary>
    public override int BazookasAmount
    {
        get { return _bazookasCount; }
        set
        {
            _bazookasCount = value;
            if (_bazookasCount < 0)
                _bazookasCount = 0;
            if (_onBazookasAmountChanged != null)
                _onBazookasAmountChanged();
            StorageManagerCached.WriteCachedNoDirty("Player.BazookasAmount", (int)_bazookasCount);
        }
    }

    public override int QuadzookasAmount
    {
        get { return _quadzookasAmount; }
        set
        {
            _quadzookasAmount = value;
            if (_quadzookasAmount < 0)
                _quadzookasAmount = 0;
            if (_onQuadzookasAmountChanged != null)
                _onQuadzookasAmountChanged();
            StorageManagerCached.WriteCachedNoDirty("Player.QuadzookasAmount", (int)_quadzookasAmount);
        }
    }

    /// <summary>
    /// Values below 1 are raised to 1.
    /// </summary>
    public override int CurrentCampaign
    {
        get { return _currentCampaign; }
        set
        {
            _currentCampaign = value;
            if (_currentCampaign < 1)
                _currentCampaign = 1;
            StorageManagerCached.WriteCached("Player.CurrentCampaign", (int)_currentCampaign);
        }
    }

    /// <summary>
    /// Floored at 0 and persisted before listeners are notified.
    /// </summary>
    public override int MedkitsAmount
    {
        get { return _medkitsCount; }
        set
        {
            _medkitsCount = value;
            if (_medkitsCount < 0)
                _medkitsCount = 0;
            StorageManagerCached.WriteCachedNoDirty("Player.MedkitsAmount", (int)_medkitsCount);
            if (_onMedkitsAmountChanged != null)
                _onMedkitsAmountChanged();
        }
    }


    /// <summary>
    /// Adds the change to the matching entry, or inserts it. Entries are kept when they reach 0.
    /// Keys match through the comparer LoadSave supplied, and the map is persisted before listeners
    /// are notified.
    /// </summary>
    public override void ChangeDamageBoostCount(PowerupExtraDamage extraDamage, int count)
    {
        if (_damageBoost.ContainsKey(extraDamage))
        {
            _damageBoost[extraDamage] += count;
        }
        else
        {
            _damageBoost.Add(extraDamage, count);
        }
        StorageManagerCached.WriteCached("Player.DamageBoost", _damageBoost);

        if (_onDamageBoostAmountChanged != null)
            _onDamageBoostAmountChanged();
    }

    /// <summary>
    /// Clears memory only; LoadSave writes the map itself after calling this.
    /// </summary>
    public override void ResetDamageBoost()
    {
        if (_damageBoost != null)
            _damageBoost.Clear();
    }

    /// <summary>
    /// Total stock summed over all powerup variants.
    /// </summary>
    public override int DamageBoostAmount
    {
        get
        {
            var values = _damageBoost.Values;
            int count = 0;
            foreach (int val in values)
            {
                count += val;
            }
            return count;
        }
    }

    /// <summary>
    /// Takes the first entry with a positive count in enumeration order, decrements it through
    /// ChangeDamageBoostCount so it is persisted and announced, and returns that powerup; returns
    /// null when none is left. The loop breaks right after the change, before the enumerator
    /// advances over the modified map.
    /// </summary>
    public override PowerupExtraDamage GetNextDamageBoost()
    {
        PowerupExtraDamage ped = null;
        if (_damageBoost != null)
        {
            foreach (KeyValuePair<PowerupExtraDamage, int> pair in _damageBoost)
            {
                if (pair.Key != null && pair.Value > 0)
                {
                    ped = pair.Key;
                    ChangeDamageBoostCount(ped, -1);
                    break;
                }
            }
        }
        return ped;
    }

    /// <summary>
    /// Same rules as ChangeDamageBoostCount, but the write uses the NoDirty cache variant.
    /// </summary>
    public override void ChangeAirStrikeCount(PowerupAirStrike airStrike, int count)
    {
        if (_airStrike.ContainsKey(airStrike))
        {
            _airStrike[airStrike] += count;
        }
        else
        {
            _airStrike.Add(airStrike, count);
        }
        StorageManagerCached.WriteCachedNoDirty("Player.AirStrike", _airStrike);

        if (_onAirStrikeAmountChanged != null)
            _onAirStrikeAmountChanged();
    }

    public override void ResetAirStrike()
    {
        if (_airStrike != null)
            _airStrike.Clear();
    }

    public override int AirStrikeAmount
    {
        get
        {
            var values = _airStrike.Values;
            int count = 0;
            foreach (int val in values)
            {
                count += val;
            }
            return count;
        }
    }

    /// <summary>
    /// Same selection as GetNextDamageBoost: the first positive entry is decremented by one, and
    /// null is returned when the stock is empty.
    /// </summary>
    public override PowerupAirStrike GetNextAirStrike()
    {
        PowerupAirStrike ped = null;
        if (_airStrike != null)
        {
            foreach (KeyValuePair<PowerupAirStrike, int> pair in _airStrike)
            {
                if (pair.Key != null && pair.Value > 0)
                {
                    ped = pair.Key;
                    ChangeAirStrikeCount(ped, -1);
                    break;
                }
            }
        }
        return ped;
    }

    public override int RevivesAmount
    {
        get { return _revivesAmount; }
        set
        {
            _revivesAmount = value;
            if (_revivesAmount < 0)
                _revivesAmount = 0;
            StorageManagerCached.WriteCachedNoDirty("Player.RevivesAmount", (int)_revivesAmount);
            if (_onReviveAmountChanged != null)
                _onReviveAmountChanged();
        }
    }

    public override int InformantAmount
    {
        get { return _informantAmount; }
        set
        {
            _informantAmount = value;
            if (_informantAmount < 0)
                _informantAmount = 0;
            StorageManagerCached.WriteCached("Player.InformantAmount", (int)_informantAmount);
            if (_onInformantAmountChanged != null)
                _onInformantAmountChanged();
        }
    }

    /// <summary>
    /// Clamped to between 0 and the config default. Example: with a default of 1, setting 3 stores
    /// 1.
    /// </summary>
    public override int DeliveryAmount
    {
        get { return _deliveryAmount; }
        set
        {
            _deliveryAmount = Mathf.Clamp(value, 0, _deliveryAmountDefault);
            StorageManagerCached.WriteCached("Player.DeliveryAmount", (int)_deliveryAmount);
            if (_onDeliveryAmountChanged != null)
                _onDeliveryAmountChanged();
        }
    }

    /// <summary>
    /// Floored at 0 and stored under "Player.UnlockCampaignForMoneyAmount", a key that differs from
    /// the property name.
    /// </summary>
    public override int CampaignsUnlockAmount {
        get { return _campaignsUnlock; }
        set
        {
            _campaignsUnlock = value;
            if (_campaignsUnlock < 0)
                _campaignsUnlock = 0;
            StorageManagerCached.WriteCached("Player.UnlockCampaignForMoneyAmount", (int)_campaignsUnlock);
            if (_onCampaignsUnlockAmountChanged != null)
                _onCampaignsUnlockAmountChanged();
        }
    }

    /// <summary>
    /// The soft flag is checked first. An item flagged as neither currency always reports
    /// insufficient funds, and the hard check uses the wallet balance.
    /// </summary>
    public override bool HaveFunds(InventoryShopItem item)
    {
        if (item.CurrencySoft)//soft currency
        {
            return SoftCurrency >= item.price;
        }
        else if (item.CurrencyHard)//hard currency
        {
            return HardCurrency >= item.price;
        }

        return false;
    }

    public override float MaxHealth
    {
        get { return _maxHealth; }
    }

    /// <summary>
    /// Values of 0 or below are ignored. ArmorManager, when present, receives the new value before
    /// the field is set.
    /// </summary>
    public override void SetMaxHealth(float newValue)
    {
        if (newValue > 0)
        {
            if(Singleton.ArmorManager != null)
                Singleton.ArmorManager.SetNewValues(newValue);

            _maxHealth = newValue;
        }
    }

    public override float HealthInMedkit
    {
        get { return _healthInMedkit; }
    }

    public override float FreezeTimeoutDestroy
    {
        get { return _freezeTimeoutDestroy; }
    }

    public override float DamageReduction
    {
        get { return _damageReduction; }
    }

    /// <summary>
    /// Values of 0 or below are ignored, so this method cannot reset the reduction to 0.
    /// </summary>
    public override void SetDamageReduction(float newValue)
    {
        if (newValue > 0)
            _damageReduction = newValue;
    }

    public override float MinHealthForTutorial
    {
        get { return _minHealthForTutorial; }
    }

    public override float MinHealthPercentage
    {
        get { return _minHealthPercentage; }
    }

    public override float ImmortalTimeAfterRevive
    {
        get { return _immortalTimeAfterRevive; }
    }

    public override float ContusionDamageThreshold
    {
        get { return _contusionDamageThreshold; }
    }

    public override float DelayAfterStageComplete
    {
        get { return _delayAfterStageComplete; }
    }

    public override float DelayResetTarget
    {
        get { return _delayResetTarget; }
    }

    public override int UnlockBureauMissionWin
    {
        get { return _unlockBureauMissionWin; }
    }

    public override uint FlurryVideoRewardAmount
    {
        get { return _flurryVideoRewardAmount; }
    }

    public override ShopConfigGroup InitialPrimaryShopGroup { get { return _initialPrimaryShopGroup; } }
    public override ShopConfigGroup InitialSecondaryShopGroup { get { return _initialSecondaryShopGroup; } }

    /// <summary>
    /// Reads every fixed tuning value and starting amount from the player config. It runs before
    /// LoadSave, which uses these fields as fallbacks for values missing from storage.
    /// </summary>
    void Init()
    {
        #region Config
        XmlDocument xml = Utils.LoadXMLConfig("Assets/Configs/XML/Player.xml");
        XmlNode statsNode = XmlHelper.FindTag(xml, "player/playerStats");

        _softCurrency = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "defaultSoftCurrency"), "value");
        _hardCurrency = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "defaultHardCurrency"), "value");
        _axisCurrency = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "defaultAxisCurrency"), "value");

        _primaryWeaponId = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "primaryWeaponId"), "value");
        _secondaryWeaponId = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "secondaryWeaponId"), "value");
        _bazookaWeaponId = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "bazookaWeaponId"), "value");
        _quadzookaWeaponId = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "quadzookaWeaponId"), "value");

        _primaryTurretId = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "primaryTurretId"), "value");
        _secondaryTurretId = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "secondaryTurretId"), "value");

        _grenadesCount = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "grenadesAmount"), "value");
        _bazookasCount = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "bazookasAmount"), "value");
        _revivesAmount = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "revivesAmount"), "value");
        _medkitsCount = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "medkitsAmount"), "value");
        _informantAmount = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "informantAmount"), "value");
        _deliveryAmountDefault = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "deliveryMisteryBoxAmount"), "value");

        // Campaign 1 is the starting default here; LoadSave replaces it with the stored value.
        _currentCampaign = 1;

        // One airStrike tag supplies the starting count together with the damage and seconds that
        // define that powerup.
        int airStrikeCOunt = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "airStrike"), "count");
        int airStrikeDamage = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "airStrike"), "damage");
        int airStrikeSecond = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "airStrike"), "seconds");
        PowerupAirStrike airStrike = new PowerupAirStrike(airStrikeDamage, airStrikeSecond);
        _airStrikeStart.Add(airStrike, airStrikeCOunt);

        // Both values start at 0, so each result is the config value, provided it is positive.
        SetDamageReduction(DamageReduction + XmlHelper.GetFloatAttribute(XmlHelper.FindTag(statsNode, "damageReduction"), "value"));
        SetMaxHealth(MaxHealth + XmlHelper.GetFloatAttribute(XmlHelper.FindTag(statsNode, "maxHealth"), "value"));
        _minHealthForTutorial = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(statsNode, "minTutorialHealth"), "value");
        _minHealthPercentage = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(statsNode, "minHealthPercentage"), "value");
        _immortalTimeAfterRevive = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(statsNode, "immortalTimeAfterRevive"), "value");
        _contusionDamageThreshold = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(statsNode, "contusionDamageThreshold"), "value");
        _defaultArmorId = XmlHelper.GetIntAttribute(XmlHelper.FindTag(statsNode, "defaultArmorId"), "value");
        
        XmlNode _mkNode = XmlHelper.FindTag(xml, "player/multikill");
        _multikillPeriod = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(_mkNode, "multikillPeriod"), "value");
        _multikillMinEnemies = XmlHelper.GetIntAttribute(XmlHelper.FindTag(_mkNode, "multikillMinEnemies"), "value");

        XmlNode xpNode = XmlHelper.FindTag(xml, "player/xp");

        _surrenderingHumanXP = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "surrenderingHumanXP"), "value");

        _killHumanXP = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "killHumanXP"), "value");
        _killHumanHeadshotXP = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "killHumanHeadshotXP"), "value");
        _killHumanExplosiveXP = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "killHumanExplosiveXP"), "value");

        _killTankXP = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "killTankXP"), "value");
        _killAirplaneXP = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "killAirplaneXP"), "value");

        _completeFirstWaveInEndlessModeXP = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "completeFirstWaveInEndlessModeXP"), "value");
        _deltaForAdditionalXPNextWaveXP = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "deltaForAdditionalXPNextWaveXP"), "value");

        _surrenderingHumanSC = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "surrenderingHumanSC"), "value");

        _killHumanSC = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "killHumanSC"), "value");
        _killHumanHeadshotSC = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "killHumanHeadshotSC"), "value");
        _killHumanExplosiveSC = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "killHumanExplosiveSC"), "value");

        _killTankSC = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "killTankSC"), "value");
        _killAirplaneSC = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "killAirplaneSC"), "value");

        _completeFirstWaveInEndlessModeSC = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "completeFirstWaveInEndlessModeSC"), "value");
        _deltaForAdditionalSCNextWaveSC = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(xpNode, "deltaForAdditionalSCNextWaveSC"), "value");
        _surrenderingHumanRewardCount = XmlHelper.GetIntAttribute(XmlHelper.FindTag(xpNode, "surrenderingHumanReward"), "count");
        _surrenderingHumanRewardType = XmlHelper.GetStringAttribute(XmlHelper.FindTag(xpNode, "surrenderingHumanReward"), "type");
        _surrenderingHumanRewardMaxPeople = XmlHelper.GetIntAttribute(XmlHelper.FindTag(xpNode, "surrenderingHumanReward"), "maxRewardPeople");

        XmlNode otherNode = XmlHelper.FindTag(xml, "player/other");
        _delayAfterStageComplete = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(otherNode, "delayAfterStageComplete"), "value");
        _delayResetTarget = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(otherNode, "delayResetTarget"), "value");

        _unlockBureauMissionWin = XmlHelper.GetIntAttribute(XmlHelper.FindTag(otherNode, "unlockBureauMissionWin"), "value");

        _healthInMedkit = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(otherNode, "healthInMedkit"), "value");
        _freezeTimeoutDestroy = XmlHelper.GetFloatAttribute(XmlHelper.FindTag(otherNode, "freezeTimeoutDestroy"), "value");
        // Negative config values are raised to 0, since the field is unsigned.
        int fVRAmount = XmlHelper.GetIntAttribute(XmlHelper.FindTag(otherNode, "flurryVideoRewardAmount"), "value", 1);
        if (fVRAmount < 0)
		{
			fVRAmount = 0;
		}
		_flurryVideoRewardAmount = (uint)fVRAmount;

        _showedHintChangeCover = false;

        _levelsXPCost = new List<float>();
        _levelsHCReward = new List<LevelUPReward>();

        // Each levelUp node must carry xp, level and hard attributes, or the parse fails.
        foreach (XmlNode node in xpNode.SelectNodes("levelUp"))
        {
            _levelsXPCost.Add(float.Parse(node.Attributes["xp"].Value));

            LevelUPReward reward = new LevelUPReward();
            reward.Level = int.Parse(node.Attributes["level"].Value);
            reward.HardReward = float.Parse(node.Attributes["hard"].Value);
            _levelsHCReward.Add(reward);
        }

        // Only the thresholds are sorted. _levelsHCReward keeps document order and carries its own
        // Level value.
        _levelsXPCost.Sort();

        _initialGrantInfos = new List<InitialGrantInfo>();

        XmlNodeList list = xml.SelectNodes("player/initialGrants/grant");

        // A grant missing an attribute keeps that member's default.
        foreach (XmlNode node in list)
        {
            InitialGrantInfo grantInfo = new InitialGrantInfo();

            if (node.Attributes["afterMission"] != null)
                grantInfo.MissionNumber = int.Parse(node.Attributes["afterMission"].Value);
            if (node.Attributes["completeReward"] != null)
                grantInfo.CompleteReward = int.Parse(node.Attributes["completeReward"].Value);
            _initialGrantInfos.Add(grantInfo);
        }

        _endlessSettings = new EndlessSettings();
        XmlNode endlessNode = XmlHelper.FindTag(xml, "player/endlessSettings");
        _endlessSettings.MaxReviveCount = XmlHelper.GetIntAttribute(XmlHelper.FindTag(endlessNode, "reviveCount"), "value");
        #endregion
    }

    /// <summary>
    /// Overlays stored progress on the config defaults from Init and resolves IDs into weapon,
    /// turret and armor objects; Singleton.WeaponManager must be ready. The slot setters run before
    /// CurrentWeapon is read, so the fallback to PrimaryWeapon has a weapon to use.
    /// </summary>
    public override void LoadSave()
    {
        // Assigned to the field directly, so no level recomputation or events happen; the level is
        // read from storage separately.
        _xp = StorageHelper.ReadFloat("Player.XP", 0f);
        _hardCurrency = StorageHelper.ReadInt("Player.HardCurrency", (int)(_hardCurrency));
        _softCurrency = StorageHelper.ReadInt("Player.SoftCurrency", (_softCurrency));
        _axisCurrency = StorageHelper.ReadInt("Player.AxisCurrency", (_axisCurrency));
        // A positive legacy local balance is moved into the wallet, or dropped on Google builds.
        // In both cases the field is zeroed and written back, so it is not carried over again.
        if (AJavaTools.Properties.IsBuildGoogle())
        {
            if (_hardCurrency > 0)
                _hardCurrency = 0;
        }
        else
        {
            if (_hardCurrency > 0)
            {
                GWalletHelper.AddCurrency(_hardCurrency, "CREDIT_BALANCE_CARRIED_FORWARD", "Pre-existing balance added to gWallet");
                _hardCurrency = 0;
            }
        }
        StorageManagerCached.WriteCached("Player.HardCurrency", (int)_hardCurrency);
        _arcadeScore = StorageHelper.ReadInt("Player.ArcadeScore", 0);
        _survivalScore = StorageHelper.ReadInt("Player.SurvivalScore", 0);
        _survivalScoreForSession = StorageHelper.ReadInt("Player.SurvivalScoreForSession", 0);
        _survivalScoreForEventSession = StorageHelper.ReadInt("Player.SurvivalScoreForEventSession", 0);
        _level = StorageHelper.ReadInt("Player.Level", 0);
        // A stored level of 0 means no level was saved. Analytics is told once, and level 1 is
        // used.
        if (_level == 0)
        {
            GameAnalyticsKontagent.LevelUpDistribution();
            _level = 1;
        }
        _oldLevel = StorageHelper.ReadInt("LastLevelUp", 1);
        _passedBreakthrough = StorageHelper.ReadInt("Player.PassedBreakthrough", 0);
        _availableWeaponSlots = StorageHelper.ReadInt("Player.AvailableWeaponSlots", _availableWeaponSlots);

            // Captured from the config IDs before the stored IDs replace them, so these groups
            // reflect the starting weapons.
            _initialPrimaryShopGroup = Singleton.WeaponManager.GetShopGroupByWeaponId(_primaryWeaponId);
            _initialSecondaryShopGroup = Singleton.WeaponManager.GetShopGroupByWeaponId(_secondaryWeaponId);
        // For each slot: read the stored ID with the current value as fallback, assign through the
        // property so equip, mirroring and persistence apply, and mark the weapon purchased if it
        // is not.
        _primaryWeaponId = StorageHelper.ReadInt("Player.PrimaryWeaponId", _primaryWeaponId);
        PrimaryWeapon = Singleton.WeaponManager.GetWeaponById(_primaryWeaponId);
        if (PrimaryWeapon != null && !PrimaryWeapon.Purchased)
            PrimaryWeapon.Purchase();

        _secondaryWeaponId = StorageHelper.ReadInt("Player.SecondaryWeaponId", _secondaryWeaponId);
        SecondaryWeapon = Singleton.WeaponManager.GetWeaponById(_secondaryWeaponId);
        if (SecondaryWeapon != null && !SecondaryWeapon.Purchased)
            SecondaryWeapon.Purchase();

        _thirdWeaponId = StorageHelper.ReadInt("Player.ThirdWeaponId", _thirdWeaponId);
        ThirdWeapon = Singleton.WeaponManager.GetWeaponById(_thirdWeaponId);
        if (ThirdWeapon != null && !ThirdWeapon.Purchased)
            ThirdWeapon.Purchase();

        _fourthWeaponId = StorageHelper.ReadInt("Player.FourthWeaponId", _fourthWeaponId);
        FourthWeapon = Singleton.WeaponManager.GetWeaponById(_fourthWeaponId);
        if (FourthWeapon != null && !FourthWeapon.Purchased)
            FourthWeapon.Purchase();

        _fifthWeaponId = StorageHelper.ReadInt("Player.FifthWeaponId", _fifthWeaponId);
        FifthWeapon = Singleton.WeaponManager.GetWeaponById(_fifthWeaponId);
        if (FifthWeapon != null && !FifthWeapon.Purchased)
            FifthWeapon.Purchase();

        int currentWeaponId = StorageHelper.ReadInt("Player.CurrentWapondId", INVALID_WEAPON_ID);
        CurrentWeapon = Singleton.WeaponManager.GetWeaponById(currentWeaponId);
        if (CurrentWeapon == null)
            CurrentWeapon = PrimaryWeapon;

        // Writes the five slots into the array once more, directly, after the setters have run.
        SetWeaponInternal(PrimaryWeapon, (int)WeaponSlotIndex.Primary);
        SetWeaponInternal(SecondaryWeapon, (int)WeaponSlotIndex.Secondary);
        SetWeaponInternal(ThirdWeapon, (int)WeaponSlotIndex.Third);
        SetWeaponInternal(FourthWeapon, (int)WeaponSlotIndex.Fourth);
        SetWeaponInternal(FifthWeapon, (int)WeaponSlotIndex.Fifth);

        // A stored ID that resolves to no turret leaves the config's default turret.
        PrimaryTurret = Singleton.WeaponManager.GetTurretById(StorageHelper.ReadInt("Player.PrimaryTurretId", _primaryTurretId)) ?? Singleton.WeaponManager.GetTurretById(_primaryTurretId);
        // Turrets equipped from save or config are marked as purchased.
        if (PrimaryTurret != null && !PrimaryTurret.Purchased)
            PrimaryTurret.Purchase();

        SecondaryTurret = Singleton.WeaponManager.GetTurretById(StorageHelper.ReadInt("Player.SecondaryTurretId", _secondaryTurretId)) ?? Singleton.WeaponManager.GetTurretById(_secondaryTurretId);
        if (SecondaryTurret != null && !SecondaryTurret.Purchased)
            SecondaryTurret.Purchase();

        // Goes through the setter, so the stored value is clamped to the default and listeners are
        // notified.
        DeliveryAmount = StorageHelper.ReadInt("Player.DeliveryAmount", _deliveryAmountDefault);

        // A missing armor record gives an empty map instead of null.
        _armors = StorageHelper.ReadXml("Player.Armors", (XmlDictionary<int, int>)null);
        if (_armors == null)
            _armors = new XmlDictionary<int, int>();

        _currentArmorId = StorageHelper.ReadInt("Player.CurrentArmorId", _defaultArmorId);

        // When the current damage boost data is missing, an older int-keyed map is converted: each
        // key becomes the second argument of a new PowerupExtraDamage, and its count is kept.
        _damageBoost = StorageHelper.ReadXml("Player.DamageBoost", (XmlDictionary<PowerupExtraDamage, int>)null);
        if (_damageBoost == null)
        {
            _damageBoost = new XmlDictionary<PowerupExtraDamage, int>(new PowerupExtraDamage.ExtraDamageEquialityCompared());
            XmlDictionary<int, int> tmp = StorageHelper.ReadXml("Player.DamageBoostAmount", (XmlDictionary<int, int>)null);
            if (tmp != null)
            {
                foreach (int quality in tmp.Keys)
                {
                    int count = tmp[quality];
                    _damageBoost.Add(new PowerupExtraDamage(2, quality), count);
                }
            }
        }
        // Same conversion for air strikes. When neither format is stored, the starting stock from
        // config is used instead.
        _airStrike = StorageHelper.ReadXml("Player.AirStrike", (XmlDictionary<PowerupAirStrike, int>)null);
        if (_airStrike == null)
        {
            _airStrike = new XmlDictionary<PowerupAirStrike, int>(new PowerupAirStrike.AirStrikeEquialityCompared());
            XmlDictionary<int, int> tmp = StorageHelper.ReadXml("Player.AirStrikeAmount", (XmlDictionary<int, int>)null);
            if (tmp != null)
            {
                foreach (int quality in tmp.Keys)
                {
                    int count = tmp[quality];
                    _airStrike.Add(new PowerupAirStrike(2, quality), count);
                }
            }
            else
            {
                _airStrike = _airStrikeStart;
            }
        }
        // Any damage boost stock is converted into air strikes of the first AirStrikeShopItem
        // found in the shop groups, one for one. Example: 3 boosts become 3 air strikes of that
        // item's damage and seconds. Both maps are then written. If no such item exists, the
        // boosts stay as they are.
        if (DamageBoostAmount != 0)
        {
            AirStrikeShopItem boost = null;
            foreach (ShopConfigGroup group in Singleton.ShopData.shopConfig.groups)
            {
                // Stops scanning further groups once an air strike item has been found.
                if (boost != null) break;
                if (group.itemRefs != null)
                    foreach (ShopConfigGroup.Reference refItem in group.itemRefs)
                    {
                        boost = refItem.item as AirStrikeShopItem;
                        if (boost != null) break;
                    }
            }
            if (boost != null)
            {
                ChangeAirStrikeCount(new PowerupAirStrike(boost.damage, boost.seconds), DamageBoostAmount);
                ResetDamageBoost();
                StorageManagerCached.WriteCached("Player.AirStrike", _airStrike);
                StorageManagerCached.WriteCached("Player.DamageBoost", _damageBoost);
            }
        }

        // Resolved from the config IDs only; they are not read from storage.
        _bazookaWeapon = Singleton.WeaponManager.GetWeaponById(_bazookaWeaponId);
        _quadzookaWeapon = Singleton.WeaponManager.GetWeaponById(_quadzookaWeaponId);

        // Read straight into the fields, bypassing the setters, so no clamping, analytics or
        // events happen while loading.
        _grenadesCount = StorageHelper.ReadInt("Player.GrenadesAmount", _grenadesCount);
        _bazookasCount = StorageHelper.ReadInt("Player.BazookasAmount", _bazookasCount);
        _quadzookasAmount = StorageHelper.ReadInt("Player.QuadzookasAmount", _quadzookasAmount);

        _medkitsCount = StorageHelper.ReadInt("Player.MedkitsAmount", _medkitsCount);
        _revivesAmount = StorageHelper.ReadInt("Player.RevivesAmount", _revivesAmount);

        _currentCampaign = StorageHelper.ReadInt("Player.CurrentCampaign", _currentCampaign);

        _gamerated = StorageHelper.ReadBool("Player.GameRated", _gamerated);
        _showedHintChangeCover = StorageHelper.ReadBool("Player.ShowedHintChangeCover", _showedHintChangeCover);
        _showedHintChangeCover2 = StorageHelper.ReadBool("Player.ShowedHintChangeCover2", _showedHintChangeCover2);
        _showedHintUseMedKit = StorageHelper.ReadBool("Player.ShowedHintUseMedKit", _showedHintUseMedKit);
        _showedHintTankBazooka = StorageHelper.ReadBool("Player.ShowedHintTankBazooka", _showedHintTankBazooka);
        _showedHintTankGrenade = StorageHelper.ReadBool("Player.ShowedHintTankGrenade", _showedHintTankGrenade);

        // The default of 0.4 applies when nothing is stored.
        _sensitivity = StorageHelper.ReadFloat("GameOptions.Sensitivity", 4f/ 10f);
        _scopeSensitivity = StorageHelper.ReadFloat("GameOptions.ScopeSensitivity", 4f / 10f);

        // Restores every group's fail counter and the last played group, which
        // IncreaseNumberOfWaveGroupFails charges.
        for (int i = 0; i < _waveGroupFailsCount.Length; ++i)
            _waveGroupFailsCount[i] = StorageHelper.ReadInt("Player.WaveGroupFailsCount" + i, 0);
        _lastPlayedWaveGroup = StorageHelper.ReadInt("Player.LastPlayedWaveGroup", -1);

        // Puts the last played mission name and ID back into GameStatistic, defaulting to "none"
        // and 0.
        GameStatistic.SetValue("mission_name", StorageHelper.ReadString("Player.LastPlayedMissionID", "none"));
        GameStatistic.SetValue("kontagent_mission_id", StorageHelper.ReadInt("Player.LastPlayedKontagentMissionID", 0));
    }

    /// <summary>
    /// Static, so all instances share one sensitivity value.
    /// </summary>
    static private float _sensitivity = 0;

    public override float Sensitivity
    {
        get
        {
            return _sensitivity;
        }
        set
        {
            // Clamped to between 0 and 1 before being stored.
            _sensitivity = Mathf.Clamp01(value);
            StorageManagerCached.WriteCached("GameOptions.Sensitivity", _sensitivity);
        }
    }

    /// <summary>
    /// Static like _sensitivity, so it is shared across instances.
    /// </summary>
    static private float _scopeSensitivity = 0;

    public override float ScopeSensitivity
    {
        get
        {
            return _scopeSensitivity;
        }
        set
        {
            // Clamped to between 0 and 1, like Sensitivity.
            _scopeSensitivity = Mathf.Clamp01(value);
            StorageManagerCached.WriteCached("GameOptions.ScopeSensitivity", _scopeSensitivity);
        }
    }
}
