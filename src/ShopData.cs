using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Holds the live store config (Stores.xml with the timed entries of StoresOverride.xml laid over
/// it), decides which groups are unlocked and answers the store-wide item queries.
/// </summary>
public class ShopData : MonoBehaviour, IShopConfigProvider
{
	public delegate void OnUnlockStoreGroupDelegate();

	private const string BUREAU_GROUP_ID = "bureau";

	private const string BUREAU_UNLOCKED_KEY = "Store.BureauGroupUnlocked";

	private ShopConfig _shopConfig;

	private IAPLoading _iapLoading;

	private OnUnlockStoreGroupDelegate _onUnlockStoreGroup;

	public ShopConfig shopConfig
	{
		get
		{
			return _shopConfig;
		}
	}

	public IAPLoading IAPLoading
	{
		get
		{
			return _iapLoading;
		}
	}

	private void Awake()
	{
		_iapLoading = gameObject.AddComponent<IAPLoading>();
	}

	/// <summary>
	/// Rebuilds the config from the files; groups already unlocked stay so without telling the
	/// listeners again.
	/// </summary>
	public void ReloadStoreConfig()
	{
		_shopConfig = ShopConfig.Load(Utils.LoadXMLConfig("Assets/Configs/XML/Stores.xml"));
		ApplyOverrides(Utils.LoadXMLConfig("Assets/Configs/XML/StoresOverride.xml"));
		_shopConfig.groups = _shopConfig.rawGroups.FindAll(IsGroupUnlocked);
	}

	/// <summary>
	/// Each override whose timing holds now is laid over the items of the same id, which then
	/// carry the end of that timing.
	/// </summary>
	private void ApplyOverrides(XmlDocument doc)
	{
		foreach (XmlNode node in doc["StoresOverride"]["overrides"].SelectNodes("override"))
		{
			BaseTimingInfo timing = new BaseTimingInfo();
			timing.Load(node);
			if (!timing.InTiming())
			{
				continue;
			}
			DateTime? end = null;
			if (timing.TimeLeft > TimeSpan.Zero)
			{
				end = ServerTime.GetCurrentUTCTime() + timing.TimeLeft;
			}
			foreach (ShopConfigItem overrideItem in ShopConfig.LoadItems(node["items"]))
			{
				ShopConfigItem item = _shopConfig.FindItemById(overrideItem.id);
				if (item != null && item.GetType() == overrideItem.GetType())
				{
					overrideItem.overrideEnd = end;
					overrideItem.Override(item);
				}
			}
		}
	}

	private bool IsGroupUnlocked(ShopConfigGroup group)
	{
		if (group.id == BUREAU_GROUP_ID)
		{
			return IsBureauGroupUnlocked();
		}
		return Singleton.PlayerData.Level >= group.unlockLevel;
	}

	/// <summary>
	/// Unlocks the groups the player now qualifies for and tells the listeners when any was added.
	/// </summary>
	public void UnlockStoreGroups()
	{
		List<ShopConfigGroup> unlocked = _shopConfig.rawGroups.FindAll(IsGroupUnlocked);
		bool added = unlocked.Exists(group => !_shopConfig.groups.Contains(group));
		_shopConfig.groups = unlocked;
		if (added && _onUnlockStoreGroup != null)
		{
			_onUnlockStoreGroup();
		}
	}

	public void UnlockBureauGroup()
	{
		StorageManagerCached.WriteCached(BUREAU_UNLOCKED_KEY, true);
		UnlockStoreGroups();
	}

	public bool IsBureauGroupUnlocked()
	{
		return StorageHelper.ReadBool(BUREAU_UNLOCKED_KEY, false);
	}

	public void AddOnUnlockStoreGroupDelegate(OnUnlockStoreGroupDelegate deleg)
	{
		_onUnlockStoreGroup = (OnUnlockStoreGroupDelegate)Delegate.Combine(_onUnlockStoreGroup, deleg);
	}

	public void RemoveOnUnlockStoreGroupDelegate(OnUnlockStoreGroupDelegate deleg)
	{
		_onUnlockStoreGroup = (OnUnlockStoreGroupDelegate)Delegate.Remove(_onUnlockStoreGroup, deleg);
	}

	/// <summary>
	/// The distinct inventory items shown in the unlocked groups that pass the check.
	/// </summary>
	private List<ShopConfigItem> FindItemsInStore(Predicate<InventoryShopItem> check)
	{
		List<ShopConfigItem> found = new List<ShopConfigItem>();
		foreach (ShopConfigGroup group in _shopConfig.groups)
		{
			foreach (ShopConfigGroup.Reference r in group.itemRefs)
			{
				InventoryShopItem item = r.item as InventoryShopItem;
				if (item != null && r.shown && check(item) && !found.Contains(item))
				{
					found.Add(item);
				}
			}
		}
		return found;
	}

	public List<ShopConfigItem> GetAllDiscountItemsInStore()
	{
		return FindItemsInStore(item => item.IsOnSale());
	}

	public List<ShopConfigItem> GetAllNewItemsInStore()
	{
		return FindItemsInStore(item => item.IsNewItem());
	}

	public bool IsStoreHasDiscountItems()
	{
		return GetAllDiscountItemsInStore().Count > 0;
	}

	public bool IsStoreHasNewItems()
	{
		return GetAllNewItemsInStore().Count > 0;
	}

	/// <summary>
	/// True when some item not owned yet can be bought at the player's level.
	/// </summary>
	public bool IsStoreHasAvailableItems()
	{
		return FindItemsInStore(item => item.IsAvailableForPurchase() && !item.IsPurchaised()).Count > 0;
	}

	/// <summary>
	/// The item of this id when an unlocked group shows it, else null.
	/// </summary>
	public InventoryShopItem GetUnlockedItem(string id)
	{
		List<ShopConfigItem> found = FindItemsInStore(item => item.id == id);
		return (found.Count > 0) ? found[0] as InventoryShopItem : null;
	}

	public WeaponShopItem FindWeaponItemByGameId(int gameId)
	{
		return _shopConfig.items.Find(item => item is WeaponShopItem && ((WeaponShopItem)item).gameId == gameId.ToString()) as WeaponShopItem;
	}

	public InventoryShopItem FindShopItemById(string id)
	{
		return _shopConfig.FindItemById(id) as InventoryShopItem;
	}

	/// <summary>
	/// Turns the handling of store purchase results on or off.
	/// </summary>
	public void ToggleIAPProcessor(bool enable)
	{
		_iapLoading.enabled = enable;
	}
}
