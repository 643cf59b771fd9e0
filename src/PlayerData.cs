/*
 * Declares the contract for the player's persistent state: equipped weapons, turrets and armor,
 * consumable counts, the three currencies, level and XP, combat tuning values, scores and tutorial
 * flags. Concrete subclasses supply every abstract member. The only code implemented here is a set
 * of Add/Remove methods that combine handlers into protected delegate fields. Subclasses are
 * expected to invoke those fields when the matching value changes, so UI or other listeners can
 * subscribe without reaching the fields directly.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class PlayerData
{
	/// <summary>
	/// Holds one entry of the list returned by InitialGrantsInfo; it is a plain data holder with
	/// public fields and no validation.
	/// </summary>
	public class InitialGrantInfo
	{
		public int CompleteReward;
		/// <summary>
		/// Starts at -1 unless assigned, while CompleteReward starts at 0.
		/// </summary>
		public int MissionNumber = -1;
	}

	public class LevelUPReward
	{
		public int Level;
		public float HardReward;
	}

	public class EndlessSettings
	{
		/// <summary>
		/// Defaults to 1 when an instance is created without setting it.
		/// </summary>
		public int MaxReviveCount = 1;
	}

	/// <summary>
	/// Values are numbered by position from 0, so Spy is 0 and Crate is 1; inserting or reordering
	/// members shifts the numbers of every later member.
	/// </summary>
	public enum APSource
	{
		Spy,
		Crate,
		InitialGrant,
		/// <summary>
		/// Aliases InitialGrant with the same value 2, so the two names compare equal; Cheats then
		/// continues from the alias and is 3.
		/// </summary>
		InitialGrants = InitialGrant,
		Cheats,
		Other,
		UpgradeBreakThrough,
		EndlessReward,
		MegaArmor,
		BonusFromIAP,
		EventReward,
		FromTutorial
	}

	public enum HCSource
	{
		IAP,
		/// <summary>
		/// Aliases IAP with value 0; Tapjoy continues at 1.
		/// </summary>
		Purchase = IAP,
		Tapjoy,
		Cheats,
		StarsReward,
		LevelUpReward,
		DailyBonus,
		EndCampaign,
		OneTimePrize,
		Surrenderer,
		MisteryBox,
		UpgradeBreakThrough,
		EndlessReward,
		MegaArmor,
		EventReward,
		AdColony,
		FlurryAds,
		RateTheGame,
		Gifting,
		KInvite,
		SponsorPay,
		VideoAds
	}
	/// <summary>
	/// These are public fields rather than events, so any caller can overwrite them with a plain
	/// assignment, dropping handlers others added; they are not routed through the Add/Remove
	/// methods below.
	/// </summary>
	public GUIUtils.OnEquipStateChangedDelegate OnPrimaryWeaponChanged;
	public GUIUtils.OnEquipStateChangedDelegate OnSecondaryWeaponChanged;
	public GUIUtils.OnEquipStateChangedDelegate OnPrimaryTurretChanged;

	public abstract bool HaveFunds(InventoryShopItem item);

	public abstract PlayerWeaponData PrimaryWeapon { get; set; }

	public abstract PlayerWeaponData SecondaryWeapon { get; set; }

	public abstract PlayerWeaponData ThirdWeapon { get; set; }

	public abstract PlayerWeaponData FourthWeapon { get; set; }

	public abstract PlayerWeaponData FifthWeapon { get; set; }

	public abstract PlayerWeaponData CurrentWeapon { get; set; }

	public abstract bool IsCurrentWeaponOnHand();

	public abstract void IncreaseNumberOfWaveGroupFails();

	public abstract void SetWaveGroupIdx(int waveGroupIdx);

	public abstract int Get5WaveGroupFailsIdxAndIncreaseIt();

	public abstract PlayerWeaponData GetWeapon(int slotIndex);

	/// <summary>
	/// Places a weapon in a numbered slot; GetWeapon reads the same slot numbering back.
	/// </summary>
	public abstract void SetWeapon(PlayerWeaponData weapon, int slotIndex);

	/// <summary>
	/// Two overloads locate the next weapon, one starting from a weapon instance and one from a
	/// slot index.
	/// </summary>
	public abstract PlayerWeaponData FindNextWeapon(PlayerWeaponData weapon);

	public abstract PlayerWeaponData FindNextWeapon(int slotIndex);

	public abstract PlayerWeaponData BazookaWeapon { get; }

	public abstract PlayerWeaponData QuadzookaWeapon { get; }

	public abstract ShopConfigGroup InitialPrimaryShopGroup { get; }

	public abstract ShopConfigGroup InitialSecondaryShopGroup { get; }

	public abstract TurretData PrimaryTurret { get; set; }

	public abstract TurretData SecondaryTurret { get; set; }

	public abstract int GrenadesAmount { get; set; }

	public abstract int BazookasAmount { get; set; }

	public abstract int QuadzookasAmount { get; set; }

	public abstract int MedkitsAmount { get; set; }

	/// <summary>
	/// Read-only here; the count changes through ChangeDamageBoostCount and resets through
	/// ResetDamageBoost.
	/// </summary>
	public abstract int DamageBoostAmount { get; }

	/// <summary>
	/// Read-only here; the count changes through ChangeAirStrikeCount and resets through
	/// ResetAirStrike.
	/// </summary>
	public abstract int AirStrikeAmount { get; }

	public abstract int RevivesAmount { get; set; }

	public abstract int CampaignsUnlockAmount { get; set; }

	public abstract int InformantAmount { get; set; }

	public abstract int DeliveryAmount { get; set; }

	public abstract int CurrentCampaign { get; set; }

	/// <summary>
	/// Read-only; the balance changes only through AddSoftCurrency and ReduceSoftCurrency.
	/// </summary>
	public abstract int SoftCurrency { get; }

	/// <summary>
	/// When desc or type is omitted, the declared defaults are passed, which an implementation can
	/// use to tag the transaction.
	/// </summary>
	public abstract void AddSoftCurrency(int count, string desc = "", string type = "CREDIT_SC");

	public abstract void ReduceSoftCurrency(int count, string desc = "", string type = "DEBIT_SC");

	public abstract int HardCurrency { get; }

	/// <summary>
	/// The source must always be given because it has no default, unlike desc and type.
	/// </summary>
	public abstract void AddHardCurrency(int count, HCSource sourceType, string desc = "", string type = "CREDIT_GC_PURCHASE");

	public abstract void ReduceHardCurrency(int count, string desc = "", string type = "DEBIT_IN_APP_PURCHASE");

	public abstract int AxisCurrency { get; }

	/// <summary>
	/// Takes only a count and an APSource, with no description or type strings, unlike the soft and
	/// hard currency methods.
	/// </summary>
	public abstract void AddAxisCurrency(int count, APSource sourceType);

	public abstract void ReduceAxisCurrency(int count);

	public abstract int OldLevel { get; set; }

	/// <summary>
	/// Read-only, while OldLevel is settable, so a subclass can keep the previous level and report
	/// the change as a delta through _onLevelChanged.
	/// </summary>
	public abstract int Level { get; }

	public abstract int MaxLevel { get; }

	public abstract int PassedBreakthrough { get; set; }

	public delegate void OnCurrencyChangedDelegate();

	public delegate void OnLevelChangedDelegate(int delta, int newCount);

	public delegate void OnBreakthroughChangedDelegate(int newCount);

	/// <summary>
	/// Stays null while no handler is registered, so code invoking it must check for null first.
	/// </summary>
	protected OnCurrencyChangedDelegate _onCurrencyChanged;
	protected OnLevelChangedDelegate _onLevelChanged;
	protected OnBreakthroughChangedDelegate _onBreakthroughChanged;

	public abstract void ResetDamageBoost();

	public abstract void ChangeDamageBoostCount(PowerupExtraDamage extraDamage, int count);

	public abstract PowerupExtraDamage GetNextDamageBoost();

	public abstract void ResetAirStrike();

	public abstract void ChangeAirStrikeCount(PowerupAirStrike airStrike, int count);

	public abstract PowerupAirStrike GetNextAirStrike();

	public abstract ArmorData DefaultArmor { get; }

	/// <summary>
	/// Read-only; the equipped armor changes through SetCurrentArmorId and UnequipCurrentArmor.
	/// </summary>
	public abstract ArmorData CurrentArmor { get; }

	public GUIUtils.OnDurabilityItemEquipChangedDelegate OnArmorEquipStateChanged;

	public abstract void SetCurrentArmorId(int id);

	public abstract void UnequipCurrentArmor();

	public abstract void SetArmorUsesCount(int id, int count);

	public abstract int GetArmorUsesCount(int id);

	public abstract float MultikillPeriod { get; }

	public abstract int MultikillMinEnemies { get; }

	/// <summary>
	/// Read-only; SetMaxHealth is the writer.
	/// </summary>
	public abstract float MaxHealth { get; }

	public abstract void SetMaxHealth(float newValue);

	public abstract float HealthInMedkit { get; }

	public abstract float FreezeTimeoutDestroy { get; }

	/// <summary>
	/// Read-only; SetDamageReduction is the writer.
	/// </summary>
	public abstract float DamageReduction { get; }

	public abstract void SetDamageReduction(float newValue);

	public abstract float MinHealthForTutorial { get; }

	public abstract float MinHealthPercentage { get; }

	public abstract float ImmortalTimeAfterRevive { get; }

	public abstract float ContusionDamageThreshold { get; }

	public abstract float XP { get; set; }

	public abstract float NextLevelXPPercentage { get; }

	public abstract void AddXPForCompletedWavesInEndlessMode(int wavesCount);

	public abstract List<LevelUPReward> LevelsHCReward { get; }

	public abstract int GetXPForKillMission(int killedEnemies, int killedEnemiesHeadshot, int killedEnemiesByExploision, int killedTanks, int killedAirplanes, int surrenderedHumanEnemies, int coeff);

	public abstract int GetSCForKillMission(int killedEnemies, int killedEnemiesHeadshot, int killedEnemiesByExploision, int killedTanks, int killedAirplanes, int surrenderedHumanEnemies, int coeff);

	public abstract int GetXPForEndless(int wavesCount);

	public abstract int GetSCForEndless(int wavesCount);

	public abstract void AddSCForCompletedWavesInEndlessMode(int wavesCount);

	public abstract int ArcadeScore { get; set; }

	public abstract int SurvivalScore { get; set; }

	public abstract int SurvivalScoreForSession { get; set; }

	public abstract int SurvivalScoreForEventSession { get; set; }

	public abstract int SurrenderingHumanRewardCount { get; }

	public abstract string SurrenderingHumanRewardType { get; }

	public abstract int SurrenderingHumanRewardMaxPeople { get; }

	public abstract void LoadSave();

	public abstract bool GameRated { get; set; }

	public abstract bool ShowedHintChangeCover { get; set; }

	public abstract bool ShowedHintChangeCover2 { get; set; }

	public abstract bool ShowedHintUseMedKit { get; set; }

	public abstract bool ShowedHintTankBazooka { get; set; }

	public abstract bool ShowedHintTankGrenade { get; set; }

	public abstract bool ShowedAllTutorialHints { get; }

	public abstract float DelayAfterStageComplete { get; }

	public abstract float DelayResetTarget { get; }

	public abstract int UnlockBureauMissionWin { get; }

	public abstract uint FlurryVideoRewardAmount { get; }

	public abstract float Sensitivity { get; set; }

	public abstract float ScopeSensitivity { get; set; }

	public abstract void UnlockWeaponSlot();

	public abstract int AvailableWeaponSlots { get; }

	public abstract List<InitialGrantInfo> InitialGrantsInfo { get; }

	public abstract EndlessSettings EndlessPlayerSettings { get; }

	/// <summary>
	/// Adds the handler to the multicast delegate, creating it when the field is null; adding the
	/// same handler twice makes it run twice per invocation.
	/// </summary>
	public void AddCurrencyChangedDelegate(OnCurrencyChangedDelegate deleg)
	{
		_onCurrencyChanged += deleg;
	}

	/// <summary>
	/// Removes the last matching occurrence of the handler; removing one that was never added
	/// leaves the field unchanged, and removing the last handler sets the field back to null.
	/// </summary>
	public void RemoveCurrencyChangedDelegate(OnCurrencyChangedDelegate deleg)
	{
		_onCurrencyChanged -= deleg;
	}

	/// <summary>
	/// Handlers receive the level delta and the new level, in that order.
	/// </summary>
	public void AddLevelChangedDelegate(OnLevelChangedDelegate deleg)
	{
		_onLevelChanged += deleg;
	}

	public void RemoveLevelChangedDelegate(OnLevelChangedDelegate deleg)
	{
		_onLevelChanged -= deleg;
	}

	/// <summary>
	/// Handlers receive only the new breakthrough count.
	/// </summary>
	public void AddBreakthroughChangedDelegate(OnBreakthroughChangedDelegate deleg)
	{
		_onBreakthroughChanged += deleg;
	}

	public void RemoveBreakthroughChangedDelegate(OnBreakthroughChangedDelegate deleg)
	{
		_onBreakthroughChanged -= deleg;
	}

	/// <summary>
	/// Has no parameters, so a subscriber has to read the matching amount property itself to learn
	/// the new value.
	/// </summary>
	public delegate void OnAmountChangedDelegate();

	/// <summary>
	/// Each consumable has its own delegate, so a listener is notified only for the amounts it
	/// subscribed to; each field is null until its Add method is called.
	/// </summary>
	protected OnAmountChangedDelegate _onGrenadesAmountChanged;
	protected OnAmountChangedDelegate _onBazookasAmountChanged;
	protected OnAmountChangedDelegate _onQuadzookasAmountChanged;
	protected OnAmountChangedDelegate _onMedkitsAmountChanged;
	protected OnAmountChangedDelegate _onDamageBoostAmountChanged;
	protected OnAmountChangedDelegate _onAirStrikeAmountChanged;
	protected OnAmountChangedDelegate _onReviveAmountChanged;
	protected OnAmountChangedDelegate _onMisteryBoxAmountChanged;
	protected OnAmountChangedDelegate _onInformantAmountChanged;
	protected OnAmountChangedDelegate _onDeliveryAmountChanged;
	protected OnAmountChangedDelegate _onCampaignsUnlockAmountChanged;

	/// <summary>
	/// This and every Add/Remove pair below follow the same delegate combine and remove rules as
	/// AddCurrencyChangedDelegate and RemoveCurrencyChangedDelegate.
	/// </summary>
	public void AddGrenadesAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onGrenadesAmountChanged += deleg;
	}

	public void RemoveGrenadesAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onGrenadesAmountChanged -= deleg;
	}

	public void AddBazookasAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onBazookasAmountChanged += deleg;
	}

	public void RemoveBazookasAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onBazookasAmountChanged -= deleg;
	}

	public void AddQuadzookasAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onQuadzookasAmountChanged += deleg;
	}

	public void RemoveQuadzookasAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onQuadzookasAmountChanged -= deleg;
	}

	public void AddMedkitsAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onMedkitsAmountChanged += deleg;
	}

	public void RemoveMedkitsAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onMedkitsAmountChanged -= deleg;
	}

	public void AddDamageBoostAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onDamageBoostAmountChanged += deleg;
	}

	public void RemoveDamageBoostAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onDamageBoostAmountChanged -= deleg;
	}

	public void AddAirStrikeAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onAirStrikeAmountChanged += deleg;
	}

	public void RemoveAirStrikeAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onAirStrikeAmountChanged -= deleg;
	}

	/// <summary>
	/// Writes to _onReviveAmountChanged, which backs the RevivesAmount listeners even though the
	/// field name is singular.
	/// </summary>
	public void AddRevivesAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onReviveAmountChanged += deleg;
	}

	public void RemoveRevivesAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onReviveAmountChanged -= deleg;
	}

	/// <summary>
	/// Registers on _onMisteryBoxAmountChanged.
	/// </summary>
	public void AddMisteryBoxAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onMisteryBoxAmountChanged += deleg;
	}

	public void RemoveMisteryBoxAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onMisteryBoxAmountChanged -= deleg;
	}

	public void AddInformantAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onInformantAmountChanged += deleg;
	}

	public void RemoveInformantAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onInformantAmountChanged -= deleg;
	}

	public void AddDeliveryAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onDeliveryAmountChanged += deleg;
	}

	public void RemoveDeliveryAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onDeliveryAmountChanged -= deleg;
	}

	/// <summary>
	/// Registers listeners for CampaignsUnlockAmount, a property that is settable like the other
	/// consumable counts.
	/// </summary>
	public void AddCampaignsUnlockAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onCampaignsUnlockAmountChanged += deleg;
	}

	public void RemoveCampaignsUnlockAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		_onCampaignsUnlockAmountChanged -= deleg;
	}
}
