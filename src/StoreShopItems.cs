/*
 * Shop item types that wrap game data for turrets, weapons, weapon slots and upgrades. Each of the
 * first three resolves its backing data from gameId on first access, caches it, and forwards
 * prefab names, stats, equip, purchase and discover state to it. Clone creates a fresh instance
 * and copies state through Override, which also passes on the cached backing object. Weapon slots
 * are offered one at a time: only the unpurchased slot with the lowest effective price is ready to
 * show. Upgrades override fund withdrawal to add an extra cost, and for lottery or lab items they
 * open a popup instead of charging.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

[XmlType("turretItem")]
public class TurretShopItem : InventoryShopItem
{
	/// <summary>
	/// Cached turret, filled by the Turret getter and handed to clones through Override.
	/// </summary>
	TurretData _turret								= null;

	public TurretShopItem()
	{
	}

	/// <summary>
	/// Handlers attach to the turret data's own event, so they fire for every shop item that wraps
	/// the same turret.
	/// </summary>
	public void AddEquipStateChangedDelegate(GUIUtils.OnEquipStateChangedDelegate deleg)
	{
		Turret.OnEquipStateChanged += deleg;
	}
	
	public void RemoveEquipStateChangedDelegate(GUIUtils.OnEquipStateChangedDelegate deleg)
	{
		Turret.OnEquipStateChanged -= deleg;
	}

	public void AddPrimaryWeaponChangedDelegate(GUIUtils.OnEquipStateChangedDelegate deleg) {
		Singleton.PlayerData.OnPrimaryTurretChanged += deleg;
	}
	
	public void RemovePrimaryWeaponChangedDelegate(GUIUtils.OnEquipStateChangedDelegate deleg) {
		Singleton.PlayerData.OnPrimaryTurretChanged -= deleg;
	}
	
	public TurretData Turret
	{
		get
		{
			// gameId must parse as an int, since int.Parse throws on other text. A null lookup
			// result is not cached, so the lookup repeats on the next access.
			if (_turret == null)
			{
				_turret = Singleton.WeaponManager.GetTurretById(int.Parse(gameId));
			}
			return _turret;
		}
	}
	
	public override void Override(ShopConfigItem destShopConfigItem)
	{
		base.Override(destShopConfigItem);
		TurretShopItem destTurret = destShopConfigItem as TurretShopItem;
		// Only a resolved turret is copied; a clone without one resolves its own on first access.
		if (_turret != null)
		{
			destTurret._turret						= _turret;
		}
	}
	
	public override ShopConfigItem Clone()
	{
		TurretShopItem newItem = new TurretShopItem();
		Override(newItem);
		return newItem;
	}
	
	public override bool IsOnSale()
	{
		// A purchased item never counts as on sale, whatever the base sale settings say.
		return !IsPurchaised() && base.IsOnSale();
	}
	
	public override string NameId
	{
		get
		{
			return (nameId != String.Empty) ? nameId : Turret.NameId;
		}
	}
	
	public override string FullPrefab
	{
		get
		{
			return Turret.FullPrefab;
		}
	}
	
	public override string ReducedPrefab
	{
		get
		{
			return Turret.ReducedPrefab;
		}
	}
	
	public override string StorePrefab
	{
		get
		{
			return Turret.StorePrefab;
		}
	}
	
	public int Damage
	{
		get
		{
			return Turret.GUIDamage;
		}
	}
	
	public int Range
	{
		get
		{
			return Turret.GUIRange;
		}
	}
	
	public int ClipSize
	{
		get
		{
			return Turret.GUIClipSize;
		}
	}
	
	public int FireRate
	{
		get
		{
			return Turret.GUIFireRate;
		}
	}
	
	public int Accuracy
	{
		get
		{
			return Turret.GUIAccuracy;
		}
	}
	
	public override int Power
	{
		get
		{
			return Turret.GUIPower;
		}
	}
	
	public override bool IsEquipped()
	{
		return Turret.Equiped;
	}
	
	public override bool IsAvailableForEquipment()
	{
		return Turret.Purchased;
	}
	
	public override bool IsAvailableForPurchase()
	{
		// Purchasable only when the level and breakthrough requirements fit and the turret is not
		// already owned.
		return IsLevelFit && !IsAvailableForEquipment() && IsBreakthroughFit;
	}
	
	public override string OnPurchaseId
	{
		get
		{
			return Turret.StringId;
		}
	}
	
	public override string ShortClassName
	{
		get
		{
			return "Turret";
		}
	}

	public override void Equip()
	{
		Singleton.PlayerData.PrimaryTurret = Turret;
	}

	public override void Give()
	{
		// Purchase runs only for an unowned turret; giving one that is already owned changes
		// nothing.
		if (!Turret.Purchased)
		{
			Turret.Purchase();
		}
	}

	public override bool IsDiscover()
	{
		return Turret.IsDiscover();
	}

	public override void Discover()
	{
		// Discovery is recorded on both the data and the base item, and only while the item is
		// still marked new.
		if (IsNewItem())
		{
			Turret.Discover();
			base.Discover();
		}
	}
}

[XmlType("weaponItem")]
public class WeaponShopItem : InventoryShopItem
{
	PlayerWeaponData _weapon										= null;

	public WeaponShopItem()
	{
	}

	public void AddEquipStateChangedDelegate(GUIUtils.OnEquipStateChangedDelegate deleg)
	{
		Weapon.OnEquipStateChanged += deleg;
	}
	
	public void RemoveEquipStateChangedDelegate(GUIUtils.OnEquipStateChangedDelegate deleg)
	{
		Weapon.OnEquipStateChanged -= deleg;
	}
	
	/// <summary>
	/// Unlike the turret version, this checks for player data and does nothing when there is none.
	/// </summary>
	public void AddPrimaryWeaponChangedDelegate(GUIUtils.OnEquipStateChangedDelegate deleg) {
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.OnPrimaryWeaponChanged += deleg;
		}
	}
	
	public void RemovePrimaryWeaponChangedDelegate(GUIUtils.OnEquipStateChangedDelegate deleg) {
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.OnPrimaryWeaponChanged -= deleg;
		}
	}
	
	public PlayerWeaponData Weapon
	{
		get
		{
			if (_weapon == null)
			{
				_weapon = Singleton.WeaponManager.GetWeaponById(int.Parse(gameId));
			}
			return _weapon;
		}
	}
	
	public bool IsUpgradeable
	{
		get
		{
			// Not cached: every read parses gameId and queries the weapon manager again.
			return Singleton.WeaponManager.IsWeaponUpgradeable(int.Parse(gameId));
		}
	}

	public override void Override(ShopConfigItem destShopConfigItem)
	{
		base.Override(destShopConfigItem);
		WeaponShopItem destWeapon = destShopConfigItem as WeaponShopItem;
		if (_weapon != null)
		{
			destWeapon._weapon						    = _weapon;
		}
	}

	public override ShopConfigItem Clone()
	{
		WeaponShopItem newItem = new WeaponShopItem();
		Override(newItem);
		return newItem;
	}

	public override bool IsOnSale()
	{
		return !IsPurchaised() && base.IsOnSale();
	}
	
	public override string NameId
	{
		get
		{
			return (!String.IsNullOrEmpty(nameId)) ? nameId : Weapon.NameId;
		}
	}

	public override string FullPrefab
	{
		get
		{
			return Weapon.FullPrefab;
		}
	}

	public override string ReducedPrefab
	{
		get
		{
			return Weapon.ReducedPrefab;
		}
	}

	public override string StorePrefab
	{
		get
		{
			return Weapon.StorePrefab;
		}
	}

	public int Damage
	{
		get
		{
			return Weapon.GUIDamage;
		}
	}

	public int Range
	{
		get
		{
			return Weapon.GUIRange;
		}
	}

	public int ClipSize
	{
		get
		{
			return Weapon.GUIClipSize;
		}
	}

	public int FireRate
	{
		get
		{
			return Weapon.GUIFireRate;
		}
	}

	public int Accuracy
	{
		get
		{
			return Weapon.GUIAccuracy;
		}
	}
	
	public override int Power
	{
		get
		{
			return Weapon.GUIPower;
		}
	}
	
	public override bool IsEquipped()
	{
		return Weapon.Equiped;
	}
	
	public override bool IsAvailableForEquipment()
	{
		// A weapon with Id 0 is never available for equipment, even if it is marked purchased.
		return Weapon.Purchased && Weapon.Id != 0;
	}

	public override bool IsAvailableForPurchase()
	{
		return IsLevelFit && !IsAvailableForEquipment() && IsBreakthroughFit;
	}
	
	public override string OnPurchaseId
	{
		get
		{
			return Weapon.StringId;
		}
	}
	
	public override string ShortClassName
	{
		get
		{
			return "Weapon";
		}
	}
	
	/// <summary>
	/// With the bureau group unlocked and outside a mission, equipping opens a popup instead of
	/// changing slots. Otherwise the slot is chosen by matching weapon type or initial shop group,
	/// checked in order: primary, then secondary, then the third slot. The third slot is reachable
	/// only during a mission with the bureau group unlocked, and if nothing matches, no slot
	/// changes. For example, a weapon whose type matches the current secondary, and whose group is
	/// not the initial primary group, replaces the secondary.
	/// </summary>
	public override void Equip()
	{
		if (Singleton.ShopData.IsBureauGroupUnlocked() && !Utils.IsInMission) {
			PopupManager.CreateWeaponEquipScreen(Weapon);
		} else {
			ShopConfigGroup selectedGroup = Singleton.WeaponManager.GetShopGroupByWeaponId(Weapon.Id);
			if (Singleton.PlayerData.PrimaryWeapon.Type == Weapon.Type || selectedGroup.id.Equals(Singleton.PlayerData.InitialPrimaryShopGroup.id))
			{
				Singleton.PlayerData.PrimaryWeapon = Weapon;
			}
			else if (Singleton.PlayerData.SecondaryWeapon.Type == Weapon.Type || selectedGroup.id.Equals(Singleton.PlayerData.InitialSecondaryShopGroup.id))
			{
				Singleton.PlayerData.SecondaryWeapon = Weapon;
			}
			else if (Singleton.ShopData.IsBureauGroupUnlocked())
			{
				Singleton.PlayerData.ThirdWeapon = Weapon;
			}
		}
	}
	
	public override void Give()
	{
		// The weapon-collection achievement is counted only on the first purchase.
		if (!Weapon.Purchased)
		{
			Weapon.Purchase();
			Singleton.AchievementsManager.CollectWeapon(Weapon.IsBureau());
		}
	}
	
	public override bool IsDiscover()
	{
		return Weapon.IsDiscover();
	}
	
	public override void Discover()
	{
		if (IsNewItem())
		{
			Weapon.Discover();
			base.Discover();
		}
	}
}

[XmlType("weaponSlotItem")]
public class WeaponSlotShopItem : InventoryShopItem
{
	private WeaponSlotData _data						= null;
	/// <summary>
	/// All weapon slot items from the shop config, which can include this item. InitWeaponSlots
	/// fills it on the first readyToShow read.
	/// </summary>
	private List<WeaponSlotShopItem> _weaponSlotList 	= new List<WeaponSlotShopItem>();

	public WeaponSlotShopItem()
	{
	}
	
	public WeaponSlotData Data
	{
		get
		{
			if (_data == null)
			{
				_data = Singleton.MiscellaneousManager.FindWeaponSlotData(gameId);
			}
			return _data;
		}
	}
	
	public override void Override(ShopConfigItem destShopConfigItem)
	{
		base.Override(destShopConfigItem);
		WeaponSlotShopItem destWeapon = destShopConfigItem as WeaponSlotShopItem;
		// Unlike the weapon and turret versions, the cached data is copied even while it is still
		// null.
		if (destWeapon != null)
		{
			destWeapon._data						    = _data;
		}
	}
	
	public override ShopConfigItem Clone()
	{
		WeaponSlotShopItem newItem = new WeaponSlotShopItem();
		Override(newItem);
		return newItem;
	}
	
	public override string NameId
	{
		get
		{
			return (!String.IsNullOrEmpty(nameId)) ? nameId : Data.NameId;
		}
	}
	
	public override string FullPrefab
	{
		get
		{
			return Data.FullPrefab;
		}
	}
	
	public override string ReducedPrefab
	{
		get
		{
			return Data.ReducedPrefab;
		}
	}
	
	public override string StorePrefab
	{
		get
		{
			return Data.StorePrefab;
		}
	}
	
	public override string ShortClassName
	{
		get
		{
			return "WeaponSlot";
		}
	}
	
	public override void Give()
	{
		// After the purchase, the visible group is refreshed and the view scrolls to the first
		// slot, in config order, that is now ready to show. By the readyToShow rule, that is the
		// cheapest slot still unpurchased.
		Data.Purchase();
		
		CK2StoreFrontItemContainer container = FindObjectOfType(typeof(CK2StoreFrontItemContainer)) as CK2StoreFrontItemContainer;
		if (container != null) {
			container.UpdateGroup();
			//After purchase WeaponSlot - Need to set focus manualy to avaible SlotItem
			WeaponSlotShopItem WeaponSlot = _weaponSlotList.Find((WeaponSlotShopItem x) => { return x.readyToShow; });
			if (WeaponSlot != null) {
				container.ScrollShopToItem(WeaponSlot);
			}
		}
	}
	
	public override bool IsDiscover()
	{
		return Data.IsDiscover();
	}

	public override void Discover()
	{
		if (IsNewItem())
		{
			Data.Discover();
			base.Discover();
		}
	}

	/// <summary>
	/// Appends without clearing, so it relies on readyToShow calling it only while the list is
	/// empty.
	/// </summary>
	public void InitWeaponSlots() {

		foreach (ShopConfigItem itemConfig in Singleton.ShopData.shopConfig.items)
		{
			WeaponSlotShopItem weaponSlotShopItem = itemConfig as WeaponSlotShopItem;
			if (weaponSlotShopItem != null)
			{
				_weaponSlotList.Add(weaponSlotShopItem);
			}
		}
	}

	public override bool IsPurchaised() {
		return Data.IsPurchased();
	}

	/// <summary>
	/// Shows only the cheapest unpurchased slot. The effective price is salePrice when the item is
	/// on sale and salePrice is set, otherwise price. For example, with two unbought slots priced
	/// 100 and 200, the 200 slot finds 100 &lt; 200 and hides, while the 100 slot shows. Equal
	/// prices are not strictly less, so slots tied at the lowest price all show.
	/// </summary>
	public override bool readyToShow
	{
		get
		{
			if (_weaponSlotList.Count == 0) {
				InitWeaponSlots();
			}
			
			bool next = !IsPurchaised();
			if (next) {
				int currentPrice = price;
				if (IsOnSale()) {
					if (salePrice.HasValue) {
						currentPrice = salePrice.Value;
					}
				}

				foreach (WeaponSlotShopItem ws in _weaponSlotList) {
					if (!ws.IsPurchaised()) {
						int wsPrice = ws.price;
						if (ws.IsOnSale()) {
							if (ws.salePrice.HasValue) {
								wsPrice = ws.salePrice.Value;
							}
						}
						// Comparing this item with itself never hides it, because the test is
						// strict.
						if (wsPrice < currentPrice) {
							next = false;
							break;
						}
					}
				}
			}
			
			return base.readyToShow && next;
		}
	}

}

[XmlType("upgradesItem")]
public class UpgradesShopItem : ConsumableShopItem
{
	/// <summary>
	/// Item being upgraded; it is passed to the insufficient-funds popup.
	/// </summary>
	public InventoryShopItem UpgradeableItem = null;
	/// <summary>
	/// Set by WithDrawFunds just before WithdrawFunds reads it, and it stays set for later calls.
	/// Values of zero or below add nothing.
	/// </summary>
	private int _additionalCost = 0;

	public UpgradesShopItem()
	{
	}

	protected override void OnAmountChanged()
	{
	}

	~UpgradesShopItem()
	{
	}

	public override void Override(ShopConfigItem destShopConfigItem)
	{
		base.Override(destShopConfigItem);
		UpgradesShopItem destWeapon = destShopConfigItem as UpgradesShopItem;
	}

	public override ShopConfigItem Clone()
	{
		UpgradesShopItem newItem = new UpgradesShopItem();
		Override(newItem);
		return newItem;
	}

	public bool WithDrawFunds(int additionalCost = 0) {
		_additionalCost = additionalCost;
		return WithdrawFunds();
	}
	protected override bool WithdrawFunds()
	{
		bool ret = false;
		// A sale price replaces the base price, but the additional cost is still added. For
		// example, price 50, sale price 30 and extra 10 give a final price of 40 when on sale.
		int final_price = price + (_additionalCost > 0 ? _additionalCost : 0);
		
		if (IsOnSale())
		{
			if (salePrice.HasValue)
			{
				final_price = salePrice.Value + (_additionalCost > 0 ? _additionalCost : 0);
			}
		}
		
		// Lottery and lab-win items are never charged here; they open their own popup and return
		// false without showing the funds popup.
		if (isLotery)
		{
			PopupManager.CreateMisteryBoxWindow(MisteryBoxPopupState.PRELOTERY, this, null);
			ret = false;
		}
		else if (winOnLab)
		{
			CreatePopupWithInfoWinOnLab();
			ret = false;
		}
		else
		{
			// A final price of zero is charged only when the item is on sale; otherwise it goes
			// straight to the insufficient-funds popup. Currencies are checked hard, then soft,
			// then axis, and only the first flag set is used.
			if (final_price > 0 || (IsOnSale() && final_price >= 0))
			{
				if (CurrencyHard)
				{
					if (Singleton.PlayerData.HardCurrency >= final_price)
					{
						Singleton.PlayerData.ReduceHardCurrency(final_price, id, "DEBIT_IN_APP_PURCHASE");
						GameAnalyticsKontagent.SinkHC(final_price, id);
						ret = true;
					}
				}
				else if (CurrencySoft)
				{
					if (Singleton.PlayerData.SoftCurrency >= final_price)
					{
						Singleton.PlayerData.ReduceSoftCurrency(final_price, id, "DEBIT_SC");
						GameAnalyticsKontagent.SinkSC(final_price, id);
						ret = true;
					}
				}
				else if (CurrencyAxis)
				{
					if (Singleton.PlayerData.AxisCurrency >= final_price)
					{
						Singleton.PlayerData.ReduceAxisCurrency(final_price);
						ret = true;
					}
				}
			}
			
			// Any case that did not charge, including an item with no currency flag, shows the
			// insufficient-funds popup with the computed final price.
			if (!ret)
			{
				PopupManager.CreateInsufficientFundsPopup(UpgradeableItem, CurrencyAxis, final_price);
			}
		}
		
		return ret;
	}

	public override string ShortClassName
	{
		get
		{
			return "Upgrades";
		}
	}

	public override void Give()
	{
	}
}
