using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The upgrade tree of one weapon or armor (ItemID): a table of TableWidth columns by TableHeight
/// rows whose nodes grow from StringStartPosition.
/// </summary>
public class UpgradeData : ISaleItem
{
	public int ItemID;

	public float TableWidth;

	public float TableHeight;

	public string StringStartPosition = string.Empty;

	public List<UpgradePoint> UpgradePoints = new List<UpgradePoint>();

	/// <summary>
	/// The kinds of node in the tree, in the order they first appear.
	/// </summary>
	public List<UpgradePointTypes> TypesOfPoints = new List<UpgradePointTypes>();

	/// <summary>
	/// End of the timed sale that an override put on the tree, or null.
	/// </summary>
	public DateTime? overrideEnd;

	public TimeSpan overrideTimeLeft
	{
		get
		{
			return (overrideEnd != null) ? overrideEnd.Value - ServerTime.GetCurrentUTCTime() : TimeSpan.Zero;
		}
	}

	public void Init(XmlNode node)
	{
		ItemID = XmlHelper.GetIntAttribute(node, "id");
		TableWidth = XmlHelper.GetFloatAttribute(node, "width", 1f);
		TableHeight = XmlHelper.GetFloatAttribute(node, "height", 1f);
		StringStartPosition = XmlHelper.GetStringAttribute(node, "start", string.Empty);
		foreach (XmlNode pointNode in node.SelectNodes("point"))
		{
			UpgradePoint point = new UpgradePoint();
			point.Init(pointNode);
			UpgradePoints.Add(point);
			if (!TypesOfPoints.Contains(point.Type))
			{
				TypesOfPoints.Add(point.Type);
			}
		}
	}

	/// <summary>
	/// On sale while any node is, and while the timed sale, if any, has time left.
	/// </summary>
	public virtual bool IsOnSale()
	{
		bool onSale = UpgradePoints.Exists(p => p.IsOnSale() || p.IsAdditionalPriceOnSale());
		if (overrideEnd != null)
		{
			onSale = onSale && overrideTimeLeft > TimeSpan.Zero;
		}
		return onSale;
	}

	/// <summary>
	/// Lays the sales of every override in its timing over this tree's nodes of the same position;
	/// isWeapon picks the weapon or the armor entries of the overrides.
	/// </summary>
	public UpgradeData Override(UpgradeOverride upgradeOverride, bool isWeapon, int itemId)
	{
		foreach (UpgradeOverride.Override ovr in upgradeOverride.overrides)
		{
			if (!ovr.InTiming())
			{
				continue;
			}
			UpgradeData conf = (isWeapon ? ovr.weaponConfigs : ovr.armorConfigs).Find(u => u.ItemID == itemId);
			if (conf == null)
			{
				continue;
			}
			foreach (UpgradePoint salePoint in conf.UpgradePoints)
			{
				UpgradePoint point = UpgradePoints.Find(p => p.StringPosition == salePoint.StringPosition);
				if (point != null)
				{
					point.ApplySale(salePoint);
				}
			}
			if (ovr.TimeLeft > TimeSpan.Zero)
			{
				overrideEnd = ServerTime.GetCurrentUTCTime() + ovr.TimeLeft;
			}
		}
		return this;
	}
}
