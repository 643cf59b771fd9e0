/*
 * Shows a sale badge with a countdown and removes itself when the sale ends or the item is bought.
 * For a shop item it shows a discount figure; for an upgrade it shows a SALE label. The two Init
 * overloads set up those two cases. Update counts down whichever source is set and destroys the
 * badge when neither applies or time has run out. OnDestroy undoes the purchase subscriptions made
 * by the first Init.
 */
using UnityEngine;
using System;

using Zenmetor.Localization;

public class SaleBadgeHandler : MonoBehaviour
{
	private InventoryShopItem _inventoryShopItem;		// Ref to something from hierarchie
	private CurrencyShopItem _currencyShopItem;		// Ref to something from hierarchie
	private ShopConfigItem _item;						// Ref to something from hierarchie
	private SpriteText _timer;
	
	private BuyEquipEquippedHandler _buyHandler;
	private UpgradeData _upgradeData;
	
    public SaleBadgeHandler() {}
	
	public void Init(ShopConfigItem item, Transform plate)
	{
		_item = item;
		
		// The plate's buy handler, if any, makes Update use the item's own sale time and tell that
		// handler when the sale ends.
		_buyHandler = plate.GetComponentInChildren<BuyEquipEquippedHandler>();
		
		double discount = 0.0;				
		_inventoryShopItem = _item as InventoryShopItem;
		if (_inventoryShopItem != null)
		{
			// Weapon, armour and turret items remove the badge on their own purchase. A
			// QuadzookaShopItem also removes it on the purchase of any QuadzookaShopItem in the
			// config groups.
			if (_inventoryShopItem is WeaponShopItem || _inventoryShopItem is ArmorShopItem ||
				_inventoryShopItem is TurretShopItem)
			{
				_inventoryShopItem.AddOnPurchaseDelegate(OnPurchase);				
			}
			else if (_inventoryShopItem is QuadzookaShopItem)
			{
				_inventoryShopItem.AddOnPurchaseDelegate(OnPurchase);
				
				foreach (ShopConfigGroup group in Singleton.ShopData.shopConfig.groups)
				{					
					if (group != null)
					{
						foreach (ShopConfigGroup.Reference item2 in group.itemRefs)
						{
							QuadzookaShopItem quadItem = item2.item as QuadzookaShopItem;

							if (quadItem != null)
							{
								quadItem.AddOnPurchaseDelegate(OnPurchase);						
							}
						}				
					}
				}
			}
			
			discount = _inventoryShopItem.discount;
		}
		else
		{
			_currencyShopItem = _item as CurrencyShopItem;
		
			if (_currencyShopItem != null)
			{
				// Currency items give a fraction, e.g. 0.25 becomes 25.
				discount = Mathf.RoundToInt((float)_currencyShopItem.GetDiscount() * 100.0f);
			}
		}
		string format = "{0}%";
		// For the Simplified and Traditional Chinese locales, the figure is shown as (100 −
		// discount) / 10 without a percent sign, e.g. 25 becomes 7.5.
		if (Strings.Locale.Equals("zh-Hans") || Strings.Locale.Equals("zh-Hant"))
		{
			discount = (100 - discount) / 10.0;
			format = "{0}";
		}
		string discountStr = string.Format(format, discount);
		
		SpriteText shadow = Utils.FindComponent<SpriteText>(transform, "ShadowText");
		SpriteText text = Utils.FindComponent<SpriteText>(transform, "Text");
		text.Text = discountStr;
		shadow.Text = discountStr;
		
		Transform timerIcon = transform.FindChild("SaleTimerIcon");
		_timer = Utils.FindComponent<SpriteText>(transform, "SaleTimer");							
		
		// Without an override end date the sale has no countdown, so the timer icon is removed.
		if (_item.overrideEnd == null && timerIcon != null)
		{
			Destroy(timerIcon.gameObject);
		}		
	}
	
	public void Init(ShopConfigItem item)
	{
		_item = item;

		var itemAsWS = item as WeaponShopItem;
		var itemAsAS = item as ArmorShopItem;
		// Weapon upgrade data is used only once the weapon is purchased; armour upgrade data is
		// always used.
		if (itemAsWS != null && itemAsWS.IsPurchaised())
		{
			_upgradeData = Singleton.WeaponManager.GetItemUpgradeById(itemAsWS.Weapon.Id);
		}
		else if (itemAsAS != null)
		{
			_upgradeData = Singleton.ArmorManager.GetItemUpgradeById(itemAsAS.Armor.Id);
		}
		
		string discountStr = Strings.GetString("SALE");
		SpriteText shadow = Utils.FindComponent<SpriteText>(transform, "ShadowText");
		SpriteText text = Utils.FindComponent<SpriteText>(transform, "Text");
		text.Text = discountStr;
		shadow.Text = discountStr;
		
		var parentTransform = shadow.transform.parent;
		// Moves the text's parent by the text's local height offset minus half its base height.
		parentTransform.localPosition = new Vector3(parentTransform.localPosition.x, parentTransform.localPosition.y + text.transform.localPosition.y - text.BaseHeight / 2, parentTransform.localPosition.z);

		Transform discountText = Utils.FindTransform(transform, "DiscountText");
		
		if (discountText != null)
		{
			Destroy(discountText.gameObject);
		}	
		
	
		Transform timerIcon = transform.FindChild("SaleTimerIcon");
		_timer = Utils.FindComponent<SpriteText>(transform, "SaleTimer");							
		
		// No upgrade data or no end date means no countdown, so the timer icon is removed.
		if ((_upgradeData == null || _upgradeData.overrideEnd == null) && timerIcon != null)
		{
			Destroy(timerIcon.gameObject);
		}		
	}

	private void OnDestroy()
	{
		if (_inventoryShopItem != null)
		{
			if (_inventoryShopItem is WeaponShopItem || _inventoryShopItem is ArmorShopItem ||
				_inventoryShopItem is TurretShopItem)
			{
				_inventoryShopItem.RemoveOnPurchaseDelegate(OnPurchase);
			}
			else if (_inventoryShopItem is QuadzookaShopItem)
			{
				_inventoryShopItem.RemoveOnPurchaseDelegate(OnPurchase);
				
				foreach (ShopConfigGroup group in Singleton.ShopData.shopConfig.groups)
				{
					if (group != null)
					{
						foreach (ShopConfigGroup.Reference item2 in group.itemRefs)
						{
							QuadzookaShopItem quadItem = item2.item as QuadzookaShopItem;

							if (quadItem != null)
							{
								quadItem.RemoveOnPurchaseDelegate(OnPurchase);						
							}
						}				
					}
				}
			}
		}
	}
	
	private void OnPurchase(InventoryShopItem item)
	{
		DestroyBadge();
	}
	
	private void DestroyBadge()
	{
		if (gameObject != null)
		{
			GameObject.DestroyObject(gameObject);
		}
	}
	
	private void Update()
	{
		if (_buyHandler != null)
		{
			// A set end date with no time left ends the sale on the plate's handler and removes
			// the badge.
			if (_item.overrideEnd != null && _item.overrideTimeLeft <= new TimeSpan(0))
			{
				_buyHandler.OnSaleEnded();
				DestroyBadge();
			}
			
			if (_timer != null)
			{
				// Days are folded into the hours, e.g. 1 day 2 h 5 min 9 s shows 26:05:09.
				var hoursCount = 24 * _item.overrideTimeLeft.Days + _item.overrideTimeLeft.Hours;
				_timer.Text = string.Format("{0:00}:{1:00}:{2:00}", hoursCount, _item.overrideTimeLeft.Minutes, _item.overrideTimeLeft.Seconds);
			}
		}
		else if (_upgradeData != null && _upgradeData.IsOnSale())
		{
			if (_upgradeData.overrideEnd != null && _upgradeData.overrideTimeLeft <= new TimeSpan(0))
			{
				DestroyBadge();
			}
			
			if (_timer != null)
			{
				var hoursCount = 24 * _upgradeData.overrideTimeLeft.Days + _upgradeData.overrideTimeLeft.Hours;
				_timer.Text = string.Format("{0:00}:{1:00}:{2:00}", hoursCount, _upgradeData.overrideTimeLeft.Minutes, _upgradeData.overrideTimeLeft.Seconds);
			}
		}
		else
		{
			// With no buy handler and no upgrade on sale, the badge removes itself on its first
			// Update.
			DestroyBadge();
		}
	}
}
