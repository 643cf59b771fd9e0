/*
 * Shows a popup when the player can't afford an InventoryShopItem and offers up to three currency
 * packs of the item's currency that would cover the shortfall. Init stores the item and price,
 * builds the popup and its request dialog, and picks one of two layouts based on whether the
 * player is in a mission and the item's exact type. ShowOffers then fills the offer slots through
 * InitOffer and SpawnPart. Each shown pack subscribes OnItemPurchased, and OnDestroy unsubscribes
 * it from each item left in _offers. Update watches the shared IAP loading state and either
 * refreshes the title or closes the popup once the player has enough.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Zenmetor.Localization;
using UnityEngine;

public class InsufficientFunds : MonoBehaviour
{
	/// <summary>
	/// Steps of the purchase round trip that Update tracks: NOT_OPENED_YET until IAP loading leaves
	/// Idle, OPENED while it is busy, and CLOSED once funds suffice and the popup has been closed.
	/// </summary>
	public enum PopupState
	{
		NOT_OPENED_YET,
		OPENED,
		CLOSED
	}

	public InsufficientFunds.PopupState State;

	private string _localizedName;

	private int _price;

	private PopupWindow _mainPopup;

	private List<CurrencyShopItem> _offers;

	private CurrencyShopItem _nearestOffer;

	private InventoryShopItem _storeItem;

	private bool _isAnyItemPurchased;

	/// <summary>
	/// Amount still missing in the item's currency, recomputed on each read from the current
	/// balance. Any currency other than soft is compared against hard currency. A price of 500 with
	/// 300 soft gives 200; zero or negative means the player can now pay.
	/// </summary>
	private int _lack
	{
		get
		{
			int result;
			if (this._storeItem.CurrencySoft)
			{
				result = this._price - Singleton.PlayerData.SoftCurrency;
			}
			else
			{
				result = this._price - Singleton.PlayerData.HardCurrency;
			}
			return result;
		}
	}

	private string _youNeed
	{
		get
		{
			// Example: a lack of 200 fills the localized template with the money string for 200
			// and the localized currency name.
			return string.Format(global::Zenmetor.Localization.Strings.GetString("YOU NEED {0} MORE {1}"), Utils.GetMoneyString(this._lack), this._localizedCurrency);
		}
	}

	/// <summary>
	/// Inside a mission the title names the item to buy; elsewhere it states the missing amount, so
	/// it changes as _lack changes.
	/// </summary>
	private string _title
	{
		get
		{
			string result;
			if (Utils.IsInMission)
			{
				result = string.Format(global::Zenmetor.Localization.Strings.GetString("BUY {0}"), this._storeItem.LocalizatedName);
			}
			else
			{
				result = this._youNeed;
			}
			return result;
		}
	}

	private string _localizedCurrency
	{
		get
		{
			string result;
			if (this._storeItem.CurrencySoft)
			{
				result = global::Zenmetor.Localization.Strings.GetParticularString("SIMPLE_STRING", "WAR CASH");
			}
			else
			{
				result = global::Zenmetor.Localization.Strings.GetParticularString("SIMPLE_STRING", "GOLD");
			}
			return result;
		}
	}

	public void Init(InventoryShopItem item, int requiredAmountMoney)
	{
		this._storeItem = item;
		this._price = requiredAmountMoney;
		this.State = InsufficientFunds.PopupState.NOT_OPENED_YET;
		// The popup starts with the title as it stands now; Update calls SetTitle later when a
		// purchase still leaves the player short.
		this._mainPopup = PopupManager.CreatePopupWindow(this._title, base.gameObject, false);
		this._mainPopup.AddOnCloseDelegate(new GUIUtils.ButtonDelegate(this.OnClose));
		// The request dialog shares the title, and its callback closes the main popup.
		Singleton.ShopData.IAPLoading.CreateRequestDialog(this._title, new GUIUtils.ButtonDelegate(this._mainPopup.Close));
		// Exact type comparisons are used, so subclasses of the three listed types take the store
		// layout. The store layout hides the InMission block and shows the item's plate; the other
		// branch hides InStore and writes the shortfall text.
		if (!Utils.IsInMission && !(this._storeItem.GetType() == typeof(CampaignShopItem)) && !(this._storeItem.GetType() == typeof(MisteryBoxShopItem)) && !(this._storeItem.GetType() == typeof(InformantShopItem)))
		{
			Utils.FindTransform(base.transform, "InMission").gameObject.SetActive(false);
			Transform iconOffset = base.transform.FindChild("Offset/InStore/IconOffset");
			GameObject plate = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/ItemFromBundlePlate.prefab");
			InventoryStoreFrontItemPlate itemPlate = plate.GetComponent<InventoryStoreFrontItemPlate>();
			itemPlate.Init(this._storeItem, false, false);
			plate.transform.parent = iconOffset;
			plate.transform.localPosition = Vector3.zero;
		}
		else
		{
			Utils.FindTransform(base.transform, "InStore").gameObject.SetActive(false);
			SpriteText youNeedText = Utils.FindComponent<SpriteText>(base.transform, "YouNeed");
			youNeedText.Text = this._youNeed;
		}
		// The list must exist before ShowOffers, which fills, filters and trims it.
		this._offers = new List<CurrencyShopItem>();
		this.ShowOffers();
		// The free-currency button is optional in the prefab; without it no hook is installed.
		Transform getFreeButton = base.transform.FindChild("Offset/GetFreeButton/ButtonOffset/Button");
		if (getFreeButton != null)
		{
			UIButton button = getFreeButton.GetComponent<UIButton>();
			if (button != null)
			{
				GUIUtils.HookButton(button, delegate
				{
					// Without network the button only shows a message popup, with its currency
					// display removed.
					if (Utils.IsNetworkReachable())
					{
						TapjoyManager.GetFreeGold();
					}
					else
					{
						PopupWindow popupWindow = PopupManager.CreateOKPopupWindow(string.Empty, global::Zenmetor.Localization.Strings.GetString("NO NETWORK CONNECTION"), null, false);
						popupWindow.RemoveCurrency();
					}
				});
			}
		}
		// Reset after the offers are built; OnItemPurchased sets it and OnClose reads it.
		this._isAnyItemPurchased = false;
	}

	private void OnClose()
	{
		if (!Utils.IsInMission && !this._isAnyItemPurchased)
		{
			PlayHavenHelper.InsufficientFundsClosedInStore();
		}
	}

	/// <summary>
	/// Polls the shared IAP loading state each frame. A request moves it away from Idle, which
	/// marks the popup OPENED; when loading returns to Idle the shortfall is rechecked. Example:
	/// with a lack of 200, buying a 250 pack gives a lack of -50, so the popup closes. If the lack
	/// is still 200, the state goes back to NOT_OPENED_YET and the title is refreshed for the next
	/// attempt.
	/// </summary>
	private void Update()
	{
		if (Singleton.ShopData.IAPLoading.State != LoadingState.Idle)
		{
			if (this.State == InsufficientFunds.PopupState.NOT_OPENED_YET)
			{
				this.State = InsufficientFunds.PopupState.OPENED;
			}
		}
		else
		if (this.State == InsufficientFunds.PopupState.OPENED)
		{
			if (this._lack > 0)
			{
				this.State = InsufficientFunds.PopupState.NOT_OPENED_YET;
				this._mainPopup.SetTitle(this._title);
			}
			else
			{
				this.State = InsufficientFunds.PopupState.CLOSED;
				this._mainPopup.Close();
			}
		}
	}

	private void ShowOffers()
	{
		CurrencyShopItem currencyShopItem = null;
		// Collects each CurrencyShopItem of the item's currency across all config groups and
		// remembers the one with the largest amount as a fallback. Contains keeps an item listed
		// in several groups from appearing twice.
		foreach (ShopConfigGroup shopConfigGroup in Singleton.ShopData.shopConfig.groups)
		{
			if (shopConfigGroup.itemRefs != null)
			{
				foreach (ShopConfigGroup.Reference reference in shopConfigGroup.itemRefs)
				{
					CurrencyShopItem currencyShopItem2 = reference.item as CurrencyShopItem;
					if (currencyShopItem2 != null)
					{
						if (currencyShopItem2.currency == this._storeItem.currency)
						{
							if (currencyShopItem == null || currencyShopItem2.amount > currencyShopItem.amount)
							{
								currencyShopItem = currencyShopItem2;
							}
							if (!this._offers.Contains(currencyShopItem2))
							{
								this._offers.Add(currencyShopItem2);
							}
						}
					}
				}
			}
		}
		// Keeps only packs that cover the shortfall, smallest first, and then at most three.
		// Example: amounts 100, 250, 500 and 1000 with a lack of 200 give 250, 500 and 1000.
		this._offers = (from x in this._offers.FindAll((CurrencyShopItem x) => x.amount >= (double)this._lack)
			orderby x.amount
			select x).ToList<CurrencyShopItem>();
		if (this._offers.Count > 3)
		{
			this._offers.RemoveRange(3, this._offers.Count - 3);
		}
		Transform offer = Utils.FindTransform(base.transform, "Offer");
		Transform offer1 = Utils.FindTransform(base.transform, "Offer1");
		Transform offer2 = Utils.FindTransform(base.transform, "Offer2");
		Vector3 offerPosition = offer.localPosition;
		Vector3 offer1Position = offer1.localPosition;
		Vector3 offer2Position = offer2.localPosition;
		// The nearest offer is the smallest sufficient pack. If none covers the lack, it falls
		// back to the largest pack found: with a lack of 2000 and the amounts above, 1000 is used
		// and the list is empty.
		this._nearestOffer = ((this._offers.Count <= 0) ? currencyShopItem : this._offers.First<CurrencyShopItem>());
		LocalizationComponent localizationComponent = Utils.FindComponent<LocalizationComponent>(base.transform, "DoYouWant");
		// When the store can re-request product data, the prompt is a fixed question chosen by
		// currency, defaulting to the hard-currency text. Otherwise the existing localization id
		// is formatted with the nearest pack's rounded amount.
		if (Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.IsSupported(Zenmetor.Plugins.AInAppPurchase.StoreCapability.AllowsReRequestingProductData))
		{
			string @string = "Do You want to buy a Pack of HC?";
			if (this._storeItem.CurrencySoft)
			{
				@string = "Do You want to buy a Pack of SC?";
			}
			else if (this._storeItem.CurrencyHard)
			{
				@string = "Do You want to buy a Pack of HC?";
			}
			localizationComponent.SetString(@string);
		}
		else
		{
			localizationComponent.SetStringFormat(localizationComponent.Id, new object[]
			{
				Utils.GetMoneyString(Mathf.RoundToInt((float)this._nearestOffer.amount)),
				this._localizedCurrency
			});
		}
		// The first slot always shows the nearest offer; the switch only decides the other two
		// slots and the layout.
		this.InitOffer(offer, this._nearestOffer);
		switch (this._offers.Count)
		{
		// With one or no sufficient pack, the single slot moves to the second slot's position and
		// the other slots are hidden.
		case 0:
		case 1:
			offerPosition.x = 0f;
			offer.localPosition = offer1Position;
			offer1.gameObject.SetActive(false);
			offer2.gameObject.SetActive(false);
			break;
		case 2:
			this.InitOffer(offer1, this._offers[1]);
			// Two packs are centred by moving each slot halfway toward the next slot's original
			// position, and the third slot is hidden.
			offer.localPosition = (offerPosition + offer1Position) / 2f;
			offer1.localPosition = (offer1Position + offer2Position) / 2f;
			offer2.gameObject.SetActive(false);
			break;
		case 3:
			this.InitOffer(offer1, this._offers[1]);
			this.InitOffer(offer2, this._offers[2]);
			break;
		}
	}

	/// <summary>
	/// Fills one offer slot with an amount label, optional bonus text, a spawned buy button bound
	/// to the pack and a purchase callback, plus a currency icon in the mission layout.
	/// </summary>
	private void InitOffer(Transform offer, CurrencyShopItem item)
	{
		SpriteText amountText = Utils.FindComponent<SpriteText>(offer, "NCurrency");
		int amount = Mathf.RoundToInt((float)item.amount);
		// With that store capability only the currency name is shown, without the amount.
		if (Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.IsSupported(Zenmetor.Plugins.AInAppPurchase.StoreCapability.AllowsReRequestingProductData))
		{
			amountText.Text = this._localizedCurrency;
		}
		else
		{
			amountText.Text = string.Format("{0} {1}", Utils.GetMoneyString(amount), this._localizedCurrency);
		}
		SpriteText bonusText = Utils.FindComponent<SpriteText>(offer, "Bonus");
		if (bonusText != null)
		{
			if (!string.IsNullOrEmpty(item.saleDescription))
			{
				bonusText.Text = global::Zenmetor.Localization.Strings.GetString(item.saleDescription);
			}
			else
			{
				// Without a sale description the bonus line is hidden, and YES and the amount
				// label each take the next label's place: YES moves to the amount's spot and the
				// amount to the bonus spot.
				bonusText.gameObject.SetActive(false);

				Transform yesTransform = offer.FindChild("YES");
				Transform currencyTransform = offer.FindChild("NCurrency");
				Transform bonusTransform = offer.FindChild("Bonus");

				if (null != yesTransform && null != currencyTransform && null != bonusTransform)
				{
					yesTransform.localPosition = currencyTransform.localPosition;
					currencyTransform.localPosition = bonusTransform.localPosition;
				}
			}
		}
		Transform buyButton = this.SpawnPart(offer, "BuyButton");
		if (Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.IsSupported(Zenmetor.Plugins.AInAppPurchase.StoreCapability.AllowsReRequestingProductData))
		{
			// The same capability shifts the buy button 18 units left.
			buyButton.localPosition += new Vector3(-18f, 0f, 0f);
		}
		BuyEquipEquippedHandler buyHandler = buyButton.GetComponent<BuyEquipEquippedHandler>();
		buyHandler.Init(item);
		// Subscribed once per filled slot; OnDestroy removes it from the items in _offers.
		item.AddOnPurchaseDelegate(new CurrencyShopItem.OnPurchaseDelegate(this.OnItemPurchased));
		// Same condition as the InMission layout in Init, so currency icons appear only in that
		// layout.
		if (Utils.IsInMission || this._storeItem.GetType() == typeof(CampaignShopItem) || this._storeItem.GetType() == typeof(MisteryBoxShopItem) || this._storeItem.GetType() == typeof(InformantShopItem))
		{
			CurrencyData currencyData = Singleton.MiscellaneousManager.FindCurrencyData(item.id);
			GameObject currencyIcon = Utils.LoadAndInstantiateAssetByPath(currencyData.FullPrefab);
			currencyIcon.transform.parent = Utils.FindTransform(offer, "IconOffset");
			currencyIcon.transform.localPosition = Vector3.zero;
		}
		// Run after each slot is filled so newly spawned objects also render on the GUI layer.
		Utils.SetLayerToRenderers(base.gameObject, Const.GUILayer);
	}

	/// <summary>
	/// Instantiates the named part prefab under the child called name plus "Offset" (for example
	/// "BuyButtonOffset"), renames it to the plain name and zeroes its position. Returns null when
	/// that child is missing, and then no prefab is loaded.
	/// </summary>
	private Transform SpawnPart(Transform parent, string name)
	{
		Transform offset = parent.FindChild(name + "Offset");
		Transform part = null;
		if (offset != null)
		{
			GameObject spawned = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/" + name + ".prefab");
			Utils.SetLayerToRenderers(spawned, Const.GUILayer);
			part = spawned.transform;
			part.name = name;
			part.parent = offset;
			part.localPosition = Vector3.zero;
		}
		return part;
	}

	private void OnDestroy()
	{
		foreach (CurrencyShopItem currencyShopItem in this._offers)
		{
			if (currencyShopItem != null)
			{
				currencyShopItem.RemoveOnPurchaseDelegate(new CurrencyShopItem.OnPurchaseDelegate(this.OnItemPurchased));
			}
		}
	}

	private void OnItemPurchased(CurrencyShopItem currencyItem)
	{
		// In-mission purchases are logged with the pack's price, amount, product id and currency,
		// plus the item that caused the popup; the flag is set either way.
		if (Utils.IsInMission)
		{
			GameAnalytics.InGameStoreConsumableIAP(currencyItem.GetPrice().ToString(), currencyItem.amount.ToString(), currencyItem.productId, currencyItem.currency, this._storeItem.id);
		}
		this._isAnyItemPurchased = true;
	}
}
