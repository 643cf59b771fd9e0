using System;
using System.Globalization;
using System.Xml.Serialization;

/// <summary>
/// A store item bought with real money through the billing service under its product id.
/// </summary>
public abstract class IAPShopConfigItem : ShopConfigItem
{
	public enum State
	{
		AvailableForPurchase,
		Purchasing
	}

	[XmlAttribute("productId")]
	public string productId = string.Empty;

	[XmlAttribute("isOnSale")]
	public bool defaultIsOnSale;

	/// <summary>
	/// Price in the store's money, e.g. 4.99; null when the config gives none.
	/// </summary>
	[XmlIgnore]
	public decimal? defaultPrice;

	[XmlIgnore]
	public State state = State.AvailableForPurchase;

	[XmlAttribute("price")]
	public string defaultPriceStr
	{
		get
		{
			return (defaultPrice != null) ? defaultPrice.Value.ToString(CultureInfo.InvariantCulture) : null;
		}
		set
		{
			decimal price;
			defaultPrice = decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out price) ? (decimal?)price : null;
		}
	}

	public decimal GetPrice()
	{
		return (defaultPrice != null) ? defaultPrice.Value : 0m;
	}

	public string GetPriceAsString()
	{
		return "$" + GetPrice().ToString("0.00", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Asks the billing service for the product; the result comes back through IAPLoading.
	/// </summary>
	public void Buy()
	{
		Singleton.ShopData.IAPLoading.RequestPurchase(this);
	}

	/// <summary>
	/// Gives what was paid for, after the billing service reported the payment.
	/// </summary>
	public abstract void OnPurchaseCompleted();

	public abstract void OnPurchaseFailed(string reason);

	public override void Override(ShopConfigItem destShopConfigItem)
	{
		base.Override(destShopConfigItem);
		IAPShopConfigItem item = destShopConfigItem as IAPShopConfigItem;
		if (!string.IsNullOrEmpty(productId))
		{
			item.productId = productId;
		}
		if (defaultPrice != null)
		{
			item.defaultPrice = defaultPrice;
		}
		item.defaultIsOnSale = defaultIsOnSale;
	}
}
