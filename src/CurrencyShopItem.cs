/*
 * A real-money currency pack that, when a purchase completes, credits soft, hard or axis currency
 * according to its currency tag, adds bonusAxis plans when positive, reports to analytics and then
 * calls the purchase listeners. Its models come from currency data looked up by id through Data.
 * Override copies this item's set values onto another item, and Clone builds a new item that way.
 */
using System;
using System.Xml.Serialization;

/// <summary>
/// A pack of soft, hard or axis currency sold for real money; a pack may add axis plans on top.
/// </summary>
[XmlType("currencyItem")]
public class CurrencyShopItem : IAPShopConfigItem
{
	public delegate void OnPurchaseDelegate(CurrencyShopItem item);

	[XmlAttribute("amount")]
	public double amount;

	[XmlAttribute("currency")]
	public string currency = string.Empty;

	[XmlAttribute("bonusAxis")]
	public int bonusAxis;

	[XmlAttribute("discount")]
	public double discount;

	[XmlAttribute("saleDescription")]
	public string saleDescription = string.Empty;

	public string needScoreText = string.Empty;

	[XmlIgnore]
	protected OnPurchaseDelegate OnPurchase;

	private CurrencyData _data;

	public CurrencyData Data
	{
		get
		{
			if (_data == null)
			{
				// The lookup result is cached, but a null result is not remembered, so a missing
				// id is looked up again on each access.
				_data = Singleton.MiscellaneousManager.FindCurrencyData(id);
			}
			return _data;
		}
	}

	public string Name
	{
		get
		{
			return nameId;
		}
	}

	public string LocalizatedName
	{
		// The name is a format string that takes the amount, which a prize may set (PopupWinEventPrize); with no
		// amount (the endless prizes' preview sets 0) it reads the plain name, as a crate's win line does.
		get
		{
			if (amount == 0)
				return Zenmetor.Localization.Strings.GetParticularString("SIMPLE_STRING", nameId);
			return Zenmetor.Localization.Strings.GetStringFormat(nameId, amount);
		}
	}

	public string FullPrefab
	{
		get
		{
			return Data.FullPrefab;
		}
	}

	public string ReducedPrefab
	{
		get
		{
			return Data.ReducedPrefab;
		}
	}

	public bool CurrencySoft
	{
		get
		{
			return currency == "soft";
		}
	}

	public bool CurrencyHard
	{
		get
		{
			return currency == "hard";
		}
	}

	public bool CurrencyAxis
	{
		get
		{
			return currency == "axis";
		}
	}

	public void AddOnPurchaseDelegate(OnPurchaseDelegate deleg)
	{
		OnPurchase = (OnPurchaseDelegate)Delegate.Combine(OnPurchase, deleg);
	}

	public void RemoveOnPurchaseDelegate(OnPurchaseDelegate deleg)
	{
		OnPurchase = (OnPurchaseDelegate)Delegate.Remove(OnPurchase, deleg);
	}

	/// <summary>
	/// Discount as a fraction of the price, e.g. 0.25.
	/// </summary>
	public double GetDiscount()
	{
		return discount;
	}

	public bool IsValidDiscount()
	{
		return discount > 0.0;
	}

	public bool IsOnSale()
	{
		return defaultIsOnSale;
	}

	public override void OnPurchaseCompleted()
	{
		// The tags are compared case-sensitively; an unknown tag credits no currency, but the
		// bonus, analytics and listeners still run.
		if (CurrencyHard)
		{
			// The double amount is truncated to int, so 99.9 credits 99.
			Singleton.PlayerData.AddHardCurrency((int)amount, PlayerData.HCSource.IAP, productId, "CREDIT_GC_PURCHASE");
		}
		else if (CurrencySoft)
		{
			Singleton.PlayerData.AddSoftCurrency((int)amount, productId, "CREDIT_SC");
		}
		else if (CurrencyAxis)
		{
			Singleton.PlayerData.AddAxisCurrency((int)amount, PlayerData.APSource.Other);
		}
		if (bonusAxis > 0)
		{
			Singleton.PlayerData.AddAxisCurrency(bonusAxis, PlayerData.APSource.BonusFromIAP);
		}
		GameAnalyticsKontagent.IAP_Completed(this);
		// Listeners run only after the currency is credited and the analytics call has been made.
		if (OnPurchase != null)
		{
			OnPurchase(this);
		}
	}

	public override void OnPurchaseFailed(string reason)
	{
		// Only the exact reason "cancelled" counts as a cancel; any other reason is reported as a
		// failure.
		if (reason == "cancelled")
		{
			GameAnalyticsKontagent.IAP_PurchasedCancelled(this);
		}
		else
		{
			GameAnalyticsKontagent.IAP_Failed(this);
		}
	}

	public override void Override(ShopConfigItem destShopConfigItem)
	{
		base.Override(destShopConfigItem);
		// The destination must be a CurrencyShopItem, because the as-cast result is used without a
		// null check.
		CurrencyShopItem item = destShopConfigItem as CurrencyShopItem;
		if (amount > 0)
		{
			item.amount = amount;
		}
		if (!string.IsNullOrEmpty(currency))
		{
			item.currency = currency;
		}
		if (bonusAxis > 0)
		{
			item.bonusAxis = bonusAxis;
		}
		// Unlike the other fields, discount is always copied, so a zero discount clears the
		// destination's discount.
		item.discount = discount;
		if (!string.IsNullOrEmpty(saleDescription))
		{
			item.saleDescription = saleDescription;
		}
	}

	public override ShopConfigItem Clone()
	{
		CurrencyShopItem item = new CurrencyShopItem();
		Override(item);
		return item;
	}
}
