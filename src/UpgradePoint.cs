using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// One node of an upgrade tree: where it sits ("column_row"), which node it grows from, what it
/// costs and what it changes on the item.
/// </summary>
public class UpgradePoint
{
	/// <summary>
	/// A named stat change the item applies when the node is bought, e.g. damage by "5".
	/// </summary>
	public class UpgradeableParams
	{
		public string Name;

		public string UpgradeableValue;

		public UpgradeableParams(string name, string value)
		{
			Name = name;
			UpgradeableValue = value;
		}
	}

	public UpgradePointTypes Type;

	public string StringPosition = string.Empty;

	public string StringParentPosition = string.Empty;

	public Vector2 Position;

	public Vector2 ParentPosition;

	public int Price;

	public int? SalePrice;

	public int? AdditionalPrice;

	public int? SaleAdditionalPrice;

	public bool OnSale;

	public string Currency = string.Empty;

	public string RewardCurrency = string.Empty;

	public int RewardCount;

	public float BonusHP;

	public float MinChance;

	public float MaxChance;

	public string UpgradeText = string.Empty;

	public float UpgradeValue;

	/// <summary>
	/// The name of the stat row that nodes of this kind fill.
	/// </summary>
	public string NameInStats = string.Empty;

	public List<UpgradeableParams> UpgradeableParameters = new List<UpgradeableParams>();

	private bool _purchased;

	public void Init(XmlNode node)
	{
		Type = (UpgradePointTypes)System.Enum.Parse(typeof(UpgradePointTypes), XmlHelper.GetStringAttribute(node, "type", "NULL"), true);
		StringPosition = XmlHelper.GetStringAttribute(node, "position", string.Empty);
		StringParentPosition = XmlHelper.GetStringAttribute(node, "parent", string.Empty);
		Position = ParsePosition(StringPosition);
		ParentPosition = ParsePosition(StringParentPosition);
		Price = XmlHelper.GetIntAttribute(node, "price");
		SalePrice = XmlHelper.GetNullableIntAttribute(node, "salePrice");
		AdditionalPrice = XmlHelper.GetNullableIntAttribute(node, "additionalPrice");
		SaleAdditionalPrice = XmlHelper.GetNullableIntAttribute(node, "saleAdditionalPrice");
		OnSale = XmlHelper.GetBoolAttribute(node, "onSale");
		Currency = XmlHelper.GetStringAttribute(node, "currency", string.Empty);
		RewardCurrency = XmlHelper.GetStringAttribute(node, "rewardCurrency", string.Empty);
		RewardCount = XmlHelper.GetIntAttribute(node, "rewardCount");
		BonusHP = XmlHelper.GetFloatAttribute(node, "bonusHP");
		MinChance = XmlHelper.GetFloatAttribute(node, "minChance");
		MaxChance = XmlHelper.GetFloatAttribute(node, "maxChance");
		UpgradeText = XmlHelper.GetStringAttribute(node, "text", string.Empty);
		UpgradeValue = XmlHelper.GetFloatAttribute(node, "value");
		NameInStats = XmlHelper.GetStringAttribute(node, "nameInStats", string.Empty);
		foreach (XmlNode paramNode in node.SelectNodes("param"))
		{
			UpgradeableParameters.Add(new UpgradeableParams(XmlHelper.GetStringAttribute(paramNode, "name"), XmlHelper.GetStringAttribute(paramNode, "value")));
		}
	}

	/// <summary>
	/// "2_3" is column 2, row 3; an empty text (the start node's parent) gives zero.
	/// </summary>
	private static Vector2 ParsePosition(string position)
	{
		string[] parts = position.Split('_');
		if (parts.Length != 2)
		{
			return Vector2.zero;
		}
		return new Vector2(float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
	}

	public bool IsOnSale()
	{
		return OnSale && SalePrice.HasValue;
	}

	public bool IsAdditionalPriceOnSale()
	{
		return OnSale && SaleAdditionalPrice.HasValue && AdditionalPrice.HasValue;
	}

	public void SetPurchased()
	{
		_purchased = true;
	}

	public bool GetPurhcased()
	{
		return _purchased;
	}

	/// <summary>
	/// Takes the sale of an override's node of the same position.
	/// </summary>
	public void ApplySale(UpgradePoint salePoint)
	{
		OnSale = salePoint.OnSale;
		if (salePoint.SalePrice.HasValue)
		{
			SalePrice = salePoint.SalePrice;
		}
		if (salePoint.SaleAdditionalPrice.HasValue)
		{
			SaleAdditionalPrice = salePoint.SaleAdditionalPrice;
		}
	}
}
