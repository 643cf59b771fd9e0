using System.Collections.Generic;
using System.Linq;
using System.Xml;

/// <summary>
/// A store tab from Stores.xml: its item references in store order. A group with an unlock level
/// shows once the player reaches it; the bureau group shows once unlocked by its popup.
/// </summary>
public class ShopConfigGroup
{
	public class Reference
	{
		public string itemId;

		public int order;

		/// <summary>
		/// Null when the config does not say; callers treat that as they need.
		/// </summary>
		public bool? visible;

		public ShopConfigItem item;

		/// <summary>
		/// The store lists the item: the config does not hide it and the item is ready to show.
		/// </summary>
		public bool shown
		{
			get { return (!visible.HasValue || visible.Value) && item.readyToShow; }
		}
	}

	public string id;

	public string nameId;

	public int unlockLevel;

	public List<Reference> rawItemRefs;

	public void Init(XmlNode node)
	{
		id = XmlHelper.GetStringAttribute(node, "id", string.Empty);
		nameId = XmlHelper.GetStringAttribute(node, "nameId", string.Empty);
		unlockLevel = XmlHelper.GetIntAttribute(node, "unlockLevel", 0);
		rawItemRefs = new List<Reference>();
		foreach (XmlNode itemNode in node.SelectNodes("item"))
		{
			Reference r = new Reference();
			r.itemId = XmlHelper.GetStringAttribute(itemNode, "id", string.Empty);
			r.order = XmlHelper.GetIntAttribute(itemNode, "order", rawItemRefs.Count);
			if (itemNode.Attributes["visible"] != null)
			{
				r.visible = XmlHelper.GetBoolAttribute(itemNode, "visible");
			}
			rawItemRefs.Add(r);
		}
	}

	/// <summary>
	/// The references whose item exists, by order; equal orders keep the config order.
	/// </summary>
	public List<Reference> itemRefs
	{
		get
		{
			// OrderBy is a stable sort.
			return rawItemRefs.Where(r => r.item != null).OrderBy(r => r.order).ToList();
		}
	}
}
