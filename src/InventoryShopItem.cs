/*
 * Describes a store item read from XML, with price and sale price kept inside Encrypted wrappers
 * behind plain int properties. Override copies fields onto another item, skipping strings and
 * numbers still at their constructor defaults, and Clone applies it to a fresh instance. Purchase
 * runs WithdrawFunds, which either debits the player or opens another popup. On success it logs
 * analytics, calls Give and optionally Equip, and fires the OnPurchase subscribers. Many virtual
 * members return empty, zero or false here, and Purchase and IsPurchaised depend on what overrides
 * return.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Zenmetor.Localization;
using Zenmetor.Plugins.GASocial;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.RuntimeDataProtection;

[XmlType("inventoryItem")]
public class InventoryShopItem : ShopConfigItem, IDiscoverItem, ISaleItem
{
	public delegate void OnPurchaseDelegate(InventoryShopItem item);

	public delegate void OnDiscoverDelegate(InventoryShopItem item);

	public delegate void OnUpgradeDelegate(InventoryShopItem item);

	[XmlAttribute("gameid")]
	public string gameId;

	[XmlAttribute("shortNameId")]
	public string shortNameId;

	/// <summary>
	/// Backing store for price; the property converts to and from int, so callers see only ints.
	/// </summary>
	private Encrypted<int> _encryptedPrice = new Encrypted<int>(0);

	public string needScoreText = string.Empty;

	/// <summary>
	/// Null means there is no sale price; the setter stores null whenever the assigned value has
	/// none.
	/// </summary>
	private Encrypted<int>? _encryptedSalePrice = new Encrypted<int>(0);

	[XmlAttribute("currency")]
	public string currency;

	[XmlAttribute("isLotery")]
	public bool isLotery;

	[XmlAttribute("winOnLab")]
	public bool winOnLab;

	[XmlAttribute("saleCurrency")]
	public string saleCurrency;

	[XmlAttribute("isOnSale")]
	public bool isOnSale;

	[XmlAttribute("isNewItem")]
	public bool isNewItem;

	[XmlAttribute("discount")]
	public double discount;

	[XmlAttribute("badgeText")]
	public string badgeText;

	[XmlAttribute("badgeType")]
	public int badgeType;

	[XmlAttribute("unlockLevel")]
	public int unlockLevel;

	[XmlAttribute("unlockBreakthrough")]
	public int unlockBreakthrough;

	[XmlAttribute("imagePrefab")]
	public string imagePrefab;

	[XmlAttribute("infoText")]
	public string infoText;

	[XmlAttribute("infoWinOnLabText")]
	public string infoWinOnLabText;

	[XmlIgnore]
	protected InventoryShopItem.OnPurchaseDelegate OnPurchase;

	[XmlIgnore]
	protected InventoryShopItem.OnDiscoverDelegate OnDiscover;

	[XmlIgnore]
	protected InventoryShopItem.OnUpgradeDelegate OnUpgrade;

	private string _timeDeliveryStr = string.Empty;

	/// <summary>
	/// Parsed from timeDeliveryStr; zero means there is no delivery wait, as HasTimeDelivery
	/// checks.
	/// </summary>
	public TimeSpan timeDelivery = TimeSpan.Zero;

	[XmlAttribute("price")]
	public int price
	{
		get
		{
			return this._encryptedPrice;
		}
		set
		{
			this._encryptedPrice = value;
		}
	}

	[XmlAttribute("salePrice")]
	public int? salePrice
	{
		get
		{
			return this._encryptedSalePrice;
		}
		set
		{
			this._encryptedSalePrice = ((!value.HasValue) ? null : (Encrypted<int>)value.Value);
		}
	}

	[XmlAttribute("timeDelivery")]
	public string timeDeliveryStr
	{
		get
		{
			return this._timeDeliveryStr;
		}
		set
		{
			this._timeDeliveryStr = value;
			// Example: "01:30:00" gives 90 minutes. An unparsable string gives zero while the raw
			// text is still kept.
			if (!TimeSpan.TryParse(this._timeDeliveryStr, out this.timeDelivery))
			{
				this.timeDelivery = TimeSpan.Zero;
			}
		}
	}

	public virtual string LocalizatedName
	{
		get
		{
			return global::Zenmetor.Localization.Strings.GetString(this.NameId);
		}
	}

	public virtual string NameId
	{
		get
		{
			return base.nameId;
		}
	}

	public virtual string ShortNameId
	{
		get
		{
			// Falls back to NameId when no short id is configured.
			return (!string.IsNullOrEmpty(this.shortNameId)) ? this.shortNameId : this.NameId;
		}
	}

	public virtual string FullPrefab
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual string ReducedPrefab
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual string StorePrefab
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual string OnPurchaseId
	{
		get
		{
			return base.id;
		}
	}

	public virtual string ShortClassName
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual int Power
	{
		get
		{
			return 0;
		}
	}

	public bool IsLevelFit
	{
		get
		{
			// unlockLevel defaults to -1, so an unconfigured item fits any level of zero or more.
			return Singleton.PlayerData.Level >= this.unlockLevel;
		}
	}

	public bool IsBreakthroughFit
	{
		get
		{
			return Singleton.PlayerData.PassedBreakthrough >= this.unlockBreakthrough;
		}
	}

	public bool CurrencySoft
	{
		get
		{
			// Exact, case-sensitive comparisons; the default empty currency matches none of the
			// three.
			return this.currency.Equals("soft");
		}
	}

	public bool CurrencyHard
	{
		get
		{
			return this.currency.Equals("hard");
		}
	}

	public bool CurrencyAxis
	{
		get
		{
			return this.currency.Equals("axis");
		}
	}

	/// <summary>
	/// The -1 and empty values act as "not set" markers that Override checks before copying.
	/// </summary>
	public InventoryShopItem()
	{
		this.gameId = "-1";
		this.shortNameId = string.Empty;
		this.price = -1;
		this.salePrice = null;
		this.currency = string.Empty;
		this.saleCurrency = string.Empty;
		this.isOnSale = false;
		this.isNewItem = false;
		this.discount = 0.0;
		this.badgeText = string.Empty;
		this.badgeType = 0;
		this.unlockLevel = -1;
		this.unlockBreakthrough = -1;
		this.imagePrefab = string.Empty;
		this.infoText = string.Empty;
		this.isLotery = false;
		this.winOnLab = false;
	}

	public virtual string GetLocalizatedInfo()
	{
		// infoText only acts as a switch here; the shown text is looked up by item id in the
		// "StoreItem|Info" context.
		return (!(this.infoText != string.Empty)) ? string.Empty : global::Zenmetor.Localization.Strings.GetParticularString("StoreItem|Info", this.id);
	}

	public void AddOnPurchaseDelegate(InventoryShopItem.OnPurchaseDelegate deleg)
	{
		// Combine appends to the invocation list, so adding the same handler twice makes it run
		// twice, and Remove takes out one occurrence.
		this.OnPurchase = (InventoryShopItem.OnPurchaseDelegate)Delegate.Combine(this.OnPurchase, deleg);
	}

	public void RemoveOnPurchaseDelegate(InventoryShopItem.OnPurchaseDelegate deleg)
	{
		this.OnPurchase = (InventoryShopItem.OnPurchaseDelegate)Delegate.Remove(this.OnPurchase, deleg);
	}

	public void AddOnDiscoverDelegate(InventoryShopItem.OnDiscoverDelegate deleg)
	{
		this.OnDiscover = (InventoryShopItem.OnDiscoverDelegate)Delegate.Combine(this.OnDiscover, deleg);
	}

	public void RemoveOnDiscoverDelegate(InventoryShopItem.OnDiscoverDelegate deleg)
	{
		this.OnDiscover = (InventoryShopItem.OnDiscoverDelegate)Delegate.Remove(this.OnDiscover, deleg);
	}

	public void AddOnUpgradeDelegate(InventoryShopItem.OnUpgradeDelegate deleg)
	{
		this.OnUpgrade = (InventoryShopItem.OnUpgradeDelegate)Delegate.Combine(this.OnUpgrade, deleg);
	}

	public void RemoveOnUpgradeDelegate(InventoryShopItem.OnUpgradeDelegate deleg)
	{
		this.OnUpgrade = (InventoryShopItem.OnUpgradeDelegate)Delegate.Remove(this.OnUpgrade, deleg);
	}

	public virtual bool IsOnSale()
	{
		// Being on sale needs the flag and a sale price of zero or more. When an override end is
		// set, some override time must also remain.
		bool flag = this.isOnSale && this.IsValidSalePrice();
		if (base.overrideEnd != null)
		{
			flag = (flag && base.overrideTimeLeft > TimeSpan.Zero);
		}
		return flag;
	}

	private bool IsValidSalePrice()
	{
		return this.salePrice != null && this.salePrice.Value >= 0;
	}

	public bool HasTimeDelivery()
	{
		return this.timeDelivery.TotalSeconds > 0.0;
	}

	public virtual bool IsNewItem()
	{
		// An item is new only while flagged and neither purchased nor discovered.
		return this.isNewItem && !this.IsPurchaised() && !this.IsDiscover();
	}

	public override void Override(ShopConfigItem destShopConfigItem)
	{
		// Base fields are copied first. Strings and numbers at their constructor defaults are
		// skipped, so they leave the target's values in place; the booleans, discount and
		// timeDelivery are copied unconditionally.
		base.Override(destShopConfigItem);
		InventoryShopItem inventoryShopItem = destShopConfigItem as InventoryShopItem;
		if (this.gameId != "-1")
		{
			inventoryShopItem.gameId = this.gameId;
		}
		if (this.shortNameId != string.Empty)
		{
			inventoryShopItem.shortNameId = this.shortNameId;
		}
		if (this.price != -1)
		{
			inventoryShopItem.price = this.price;
		}
		if (this.salePrice != null)
		{
			inventoryShopItem.salePrice = this.salePrice;
		}
		if (!string.IsNullOrEmpty(this.currency))
		{
			inventoryShopItem.currency = string.Copy(this.currency);
		}
		if (!string.IsNullOrEmpty(this.saleCurrency))
		{
			inventoryShopItem.saleCurrency = string.Copy(this.saleCurrency);
		}
		inventoryShopItem.isLotery = this.isLotery;
		inventoryShopItem.winOnLab = this.winOnLab;
		inventoryShopItem.isOnSale = this.isOnSale;
		inventoryShopItem.isNewItem = this.isNewItem;
		inventoryShopItem.discount = this.discount;
		if (!string.IsNullOrEmpty(this.badgeText))
		{
			inventoryShopItem.badgeText = string.Copy(this.badgeText);
		}
		if (this.unlockLevel != -1)
		{
			inventoryShopItem.unlockLevel = this.unlockLevel;
		}
		if (this.unlockBreakthrough != -1)
		{
			inventoryShopItem.unlockBreakthrough = this.unlockBreakthrough;
		}
		if (!string.IsNullOrEmpty(this.imagePrefab))
		{
			inventoryShopItem.imagePrefab = string.Copy(this.imagePrefab);
		}
		if (!string.IsNullOrEmpty(this.infoText))
		{
			inventoryShopItem.infoText = string.Copy(this.infoText);
		}
		if (!string.IsNullOrEmpty(this.infoWinOnLabText))
		{
			inventoryShopItem.infoWinOnLabText = string.Copy(this.infoWinOnLabText);
		}
		if (this.badgeType != 0)
		{
			inventoryShopItem.badgeType = this.badgeType;
		}
		// Delegates are assigned, not combined, so the target gets this item's subscriber list in
		// place of its own.
		if (this.OnPurchase != null)
		{
			inventoryShopItem.OnPurchase = this.OnPurchase;
		}
		if (this.OnDiscover != null)
		{
			inventoryShopItem.OnDiscover = this.OnDiscover;
		}
		if (this.OnUpgrade != null)
		{
			inventoryShopItem.OnUpgrade = this.OnUpgrade;
		}
		// Only the parsed span is copied; the target's timeDeliveryStr keeps its old text.
		inventoryShopItem.timeDelivery = this.timeDelivery;
	}

	public override ShopConfigItem Clone()
	{
		// A fresh instance starts at the constructor defaults, so skipping default values in
		// Override still carries over every field this item has set.
		InventoryShopItem inventoryShopItem = new InventoryShopItem();
		this.Override(inventoryShopItem);
		return inventoryShopItem;
	}

	public override string GetDescription()
	{
		string text = base.GetDescription();
		text = text + " game id = " + this.gameId;
		text = text + " short name id = " + this.shortNameId;
		text = text + " sale price = " + ((this.salePrice == null) ? string.Empty : this.salePrice.Value.ToString());
		text = text + " price = " + this.price;
		text = text + " currency = " + this.currency;
		text = text + " sale currency = " + this.saleCurrency;
		text = text + " isOnSale = " + this.isOnSale;
		text = text + " discount = " + this.discount;
		text = text + " unlockLevel = " + this.unlockLevel;
		text = text + " imagePrefab = " + this.imagePrefab;
		text = text + " infoText = " + this.infoText;
		text = text + " isLotery = " + this.isLotery;
		text = text + " winOnLab = " + this.winOnLab;
		return text + " timeDelivery = " + this.timeDelivery.ToString();
	}

	public virtual void OnBuy()
	{
	}

	public virtual void Equip()
	{
	}

	public virtual bool IsEquipped()
	{
		return false;
	}

	public virtual bool IsAvailableForEquipment()
	{
		return false;
	}

	public virtual bool IsPurchaised()
	{
		// An item counts as owned when equipped or available for equipment. Both are false in this
		// class, so only overrides make an item count as purchased.
		return this.IsEquipped() || this.IsAvailableForEquipment();
	}

	public virtual bool IsAvailableForPurchase()
	{
		return this.IsLevelFit && this.IsBreakthroughFit;
	}

	public virtual bool IsConsumable()
	{
		return false;
	}

	public virtual bool IsKontagentConsumable()
	{
		return false;
	}

	public virtual bool ShouldEquipOnPurchase()
	{
		return true;
	}

	public virtual bool IsDiscover()
	{
		return false;
	}

	public virtual void Discover()
	{
		if (this.OnDiscover != null)
		{
			this.OnDiscover(this);
		}
	}

	/// <summary>
	/// Discovery follows only when there are upgrade subscribers.
	/// </summary>
	public virtual void Upgrade()
	{
		if (this.OnUpgrade != null)
		{
			this.OnUpgrade(this);
			this.Discover();
		}
	}

	/// <summary>
	/// Nothing happens unless WithdrawFunds succeeds. The steps then run in order: sound, Discover,
	/// store analytics (outside missions only), Kontagent analytics (in and out of missions), Give,
	/// Equip when ShouldEquipOnPurchase allows, and finally the OnPurchase subscribers, so
	/// listeners see the item already given and equipped.
	/// </summary>
	public void Purchase()
	{
		if (this.WithdrawFunds())
		{
			Singleton.SoundManager.PlaySound(SoundManager.SOUND_STORE_PURCHASE_COMPLETE);
			this.Discover();
			if (!Utils.IsInMission)
			{
				// Consumable and durable purchases go to separate events, each split by hard or
				// soft currency; axis-currency purchases get no event here.
				if (this.IsConsumable())
				{
					if (this.CurrencyHard)
					{
						GameAnalytics.StoreHCConsumablePurchased(this.id, this.price.ToString(), this.ShortClassName, this.Power.ToString());
					}
					else if (this.CurrencySoft)
					{
						GameAnalytics.StoreSCConsumablePurchased(this.id, this.price.ToString(), this.ShortClassName, this.Power.ToString());
					}
				}
				else if (this.CurrencyHard)
				{
					GameAnalytics.StoreHCDurablePurchased(this.id, this.price.ToString(), this.ShortClassName, this.Power.ToString());
				}
				else if (this.CurrencySoft)
				{
					GameAnalytics.StoreSCDurablePurchased(this.id, this.price.ToString(), this.ShortClassName, this.Power.ToString());
				}
			}
			// This tracker also records axis-currency purchases.
			if (this.IsKontagentConsumable())
			{
				if (this.CurrencyHard)
				{
					GameAnalyticsKontagent.HCConsumablePurchased(this.id, this.ShortClassName, this.price);
				}
				else if (this.CurrencySoft)
				{
					GameAnalyticsKontagent.SCConsumablePurchased(this.id, this.ShortClassName, this.price);
				}
				else if (this.CurrencyAxis)
				{
					GameAnalyticsKontagent.APConsumablePurchased(this.id, this.ShortClassName, this.price);
				}
			}
			else if (this.CurrencyHard)
			{
				GameAnalyticsKontagent.HCDurablePurchased(this.id, this.ShortClassName, this.price);
			}
			else if (this.CurrencySoft)
			{
				GameAnalyticsKontagent.SCDurablePurchased(this.id, this.ShortClassName, this.price);
			}
			else if (this.CurrencyAxis)
			{
				GameAnalyticsKontagent.APDurablePurchased(this.id, this.ShortClassName, this.price);
			}
			this.Give();
			if (this.ShouldEquipOnPurchase())
			{
				this.Equip();
			}
			if (this.OnPurchase != null)
			{
				this.OnPurchase(this);
			}
		}
	}

	public virtual void Give()
	{
	}

	public virtual void Add()
	{
	}

	/// <summary>
	/// Returns true only after debiting the player. Checked in this order, time delivery with no
	/// deliveries left, lottery items and win-on-lab items each open their own popup instead and
	/// return false.
	/// </summary>
	protected virtual bool WithdrawFunds()
	{
		bool result = false;
		// The sale price replaces the regular price only while IsOnSale holds. Example: price 500
		// and sale price 300 while on sale; with 350 hard currency, 300 is debited and true is
		// returned. With 250, the insufficient-funds popup opens for 300.
		int num = this.price;
		if (this.IsOnSale())
		{
			if (this.salePrice != null)
			{
				num = this.salePrice.Value;
			}
		}
		if (this.HasTimeDelivery() && Singleton.PlayerData.DeliveryAmount <= 0)
		{
			PopupManager.CreateDeliverMisteryBoxWindow(this as MisteryBoxShopItem);
			result = false;
		}
		else if (this.isLotery)
		{
			PopupManager.CreateMisteryBoxWindow(MisteryBoxPopupState.PRELOTERY, this, null);
			result = false;
		}
		else if (this.winOnLab)
		{
			this.CreatePopupWithInfoWinOnLab();
			result = false;
		}
		else
		{
			// A negative price, such as the unset -1, debits nothing and leads to the
			// insufficient-funds popup.
			if (num >= 0)
			{
				if (this.CurrencyHard)
				{
					if (Singleton.PlayerData.HardCurrency >= num)
					{
						Singleton.PlayerData.ReduceHardCurrency(num, this.id, "DEBIT_IN_APP_PURCHASE");
						GameAnalyticsKontagent.SinkHC(num, this.id);
						result = true;
					}
				}
				else if (this.CurrencySoft)
				{
					if (Singleton.PlayerData.SoftCurrency >= num)
					{
						Singleton.PlayerData.ReduceSoftCurrency(num, this.id, "DEBIT_SC");
						GameAnalyticsKontagent.SinkSC(num, this.id);
						result = true;
					}
				}
				else if (this.CurrencyAxis && Singleton.PlayerData.AxisCurrency >= num)
				{
					Singleton.PlayerData.ReduceAxisCurrency(num);
					GameAnalyticsKontagent.SinkAP(-num, this.id, null, "Sink");
					result = true;
				}
			}
			if (!result)
			{
				// Also reached when the currency is none of hard, soft or axis.
				PopupManager.CreateInsufficientFundsPopup(this, this.CurrencyAxis, num);
			}
		}
		return result;
	}

	/// <summary>
	/// Marks the item discovered, then shows an OK popup with the item's plate and text naming the
	/// endless wave that awards it; OK opens the endless view.
	/// </summary>
	public void CreatePopupWithInfoWinOnLab()
	{
		this.Discover();
		EndlessManager.SubWaveInfo subWaveInfo = Singleton.EndlessManager.SubWaveInfos.Find((EndlessManager.SubWaveInfo wave) => wave.itemRewardId == this.id);
		int waveNumber = 0;
		// The loop repeats the search above and stops at the first rewarding wave, so waveNumber counts
		// only waves up to and including it.
		foreach (EndlessManager.SubWaveInfo subWaveInfo2 in Singleton.EndlessManager.SubWaveInfos)
		{
			// Example: waves flagged nextWave, not flagged, and nextWave with the reward on the
			// third give a waveNumber of 2.
			if (subWaveInfo2.nextWave)
			{
				waveNumber++;
			}
			if (subWaveInfo2.itemRewardId == this.id)
			{
				subWaveInfo = subWaveInfo2;
				break;
			}
		}
		string infoText = string.Empty;
		// Text appears only when an info text is configured and a rewarding wave exists. The
		// localized template is looked up by id and gets the wave number when it has a {0}
		// placeholder.
		if (this.infoWinOnLabText != string.Empty && subWaveInfo != null)
		{
			infoText = global::Zenmetor.Localization.Strings.GetParticularString("StoreItem|InfoWinOnLab", this.id);
			if (infoText.Contains("{0}"))
			{
				infoText = string.Format(infoText, waveNumber);
			}
		}
		PopupWindow popupWindow = PopupManager.CreateOKPopupWindow(this.LocalizatedName, infoText, null, false);
		// Mission and non-mission popups keep their custom text under different blocks.
		string blockName = (!Utils.IsInMission) ? "Regular" : "InMission";
		Transform customText = Utils.FindTransform(Utils.FindTransform(popupWindow.transform, blockName), "CustomText");
		GameObject plate = Utils.LoadAndInstantiateAssetByPath(this.prefab);
		InventoryStoreFrontItemPlate itemPlate = plate.GetComponentInChildren<InventoryStoreFrontItemPlate>();
		itemPlate.Init(this, false, false);
		// The plate is only for display here, so its buy, stats, equip, equipped, upgrade and sale
		// badge parts are destroyed when present.
		Transform buyButtonOffset = Utils.FindTransform(plate.transform, "BuyButtonOffset");
		if (buyButtonOffset != null)
		{
			UnityEngine.Object.Destroy(buyButtonOffset.gameObject);
		}
		Transform statsButtonOffset = Utils.FindTransform(plate.transform, "StatsButtonOffset");
		if (statsButtonOffset != null)
		{
			UnityEngine.Object.Destroy(statsButtonOffset.gameObject);
		}
		Transform equipButtonOffset = Utils.FindTransform(plate.transform, "EquipButtonOffset");
		if (equipButtonOffset != null)
		{
			UnityEngine.Object.Destroy(equipButtonOffset.gameObject);
		}
		Transform equippedOffset = Utils.FindTransform(plate.transform, "EquippedOffset");
		if (equippedOffset != null)
		{
			UnityEngine.Object.Destroy(equippedOffset.gameObject);
		}
		Transform upgradeButtonOffset = Utils.FindTransform(plate.transform, "UpgradeButtonOffset");
		if (upgradeButtonOffset != null)
		{
			UnityEngine.Object.Destroy(upgradeButtonOffset.gameObject);
		}
		Transform saleBadgeOffset = Utils.FindTransform(plate.transform, "SaleBadgeOffset");
		if (saleBadgeOffset != null)
		{
			UnityEngine.Object.Destroy(saleBadgeOffset.gameObject);
		}
		SpriteText customTextSprite = customText.GetComponent<SpriteText>();
		CompositeFrame background = Utils.FindTransform(plate.transform, "Background").GetComponent<CompositeFrame>();
		float height = background.height;
		float gap = 2f;
		plate.transform.parent = customText;
		// The plate sits above the text by its background height, a gap and half the text height,
		// and is shifted left by half its width. Example: height 100, gap 2, line span 20 and 3
		// lines put it 132 units up; the text then moves down by (100 + 2 - 8) / 2 = 47.
		plate.transform.localPosition = Vector3.up * (height + gap + customTextSprite.LineSpan * (float)customTextSprite.GetDisplayLineCount() / 2f) + Vector3.left * background.width / 2f;
		Utils.SetLayerToRenderers(plate, Const.GUILayer);
		customText.localPosition += Vector3.down * (height + gap - 8f) / 2f;
		Transform okButton = Utils.FindTransform(popupWindow.transform, "OKButton");
		if (okButton != null)
		{
			LocalizationComponent[] componentsInChildren = okButton.GetComponentsInChildren<LocalizationComponent>();
			foreach (LocalizationComponent localizationComponent in componentsInChildren)
			{
				// Every localized label on the OK button is switched to "PLAY".
				localizationComponent.SetString("PLAY");
			}
		}
		popupWindow.AddOnOKDelegate(delegate
		{
			// If no MapFlowScript exists in the scene, OK triggers no navigation.
			MapFlowScript mapFlowScript = UnityEngine.Object.FindObjectOfType(typeof(MapFlowScript)) as MapFlowScript;
			if (mapFlowScript != null)
			{
				mapFlowScript.StartCoroutine(mapFlowScript.GoToView(MapFlowScript.TypeView.Endless, null));
			}
		});
	}
}
