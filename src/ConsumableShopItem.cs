using System;
using System.Xml.Serialization;

/// <summary>
/// A store item sold in packs of count; the kinds tell their listeners how many the player holds.
/// </summary>
public abstract class ConsumableShopItem : InventoryShopItem
{
	public delegate void OnAmountChangedDelegate(int amount);

	[XmlAttribute("count")]
	public int count;

	/// <summary>
	/// The pack's picture: the store's plates, the in-mission store's offer and the prize views show it.
	/// </summary>
	[XmlAttribute("fullPrefab")]
	public string fullPrefab = string.Empty;

	[XmlIgnore]
	protected OnAmountChangedDelegate AmountChangedDelegate;

	public override string FullPrefab
	{
		get { return fullPrefab; }
	}

	public override string ReducedPrefab
	{
		get { return fullPrefab; }
	}

	public override string StorePrefab
	{
		get { return fullPrefab; }
	}

	public ConsumableShopItem()
	{
		count = 0;
		AmountChangedDelegate = null;
	}

	public void AddAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		AmountChangedDelegate = (OnAmountChangedDelegate)Delegate.Combine(AmountChangedDelegate, deleg);
	}

	public void RemoveAmountChangedDelegate(OnAmountChangedDelegate deleg)
	{
		AmountChangedDelegate = (OnAmountChangedDelegate)Delegate.Remove(AmountChangedDelegate, deleg);
	}

	/// <summary>
	/// Bound to the player's amount change of the kind; passes the new amount on.
	/// </summary>
	protected abstract void OnAmountChanged();

	/// <summary>
	/// An unset count (0) leaves the destination's count.
	/// </summary>
	public override void Override(ShopConfigItem destShopConfigItem)
	{
		base.Override(destShopConfigItem);
		ConsumableShopItem item = destShopConfigItem as ConsumableShopItem;
		if (count != 0)
		{
			item.count = count;
		}
		if (!string.IsNullOrEmpty(fullPrefab))
		{
			item.fullPrefab = fullPrefab;
		}
		if (AmountChangedDelegate != null)
		{
			item.AmountChangedDelegate = AmountChangedDelegate;
		}
	}

	public override bool IsConsumable()
	{
		return true;
	}

	public override bool IsKontagentConsumable()
	{
		return true;
	}
}
