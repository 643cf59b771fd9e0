using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Base of every store item read from Stores.xml; the element name is the item class's XmlType.
/// An override entry copies onto the base item only the fields it sets.
/// </summary>
public class ShopConfigItem
{
	[XmlAttribute("id")]
	public string id;

	[XmlAttribute("nameId")]
	public string nameId;

	[XmlAttribute("prefab")]
	public string prefab;

	/// <summary>
	/// End of the timed override that changed this item, or null when none applies.
	/// </summary>
	[XmlIgnore]
	public DateTime? overrideEnd;

	public ShopConfigItem()
	{
		id = string.Empty;
		nameId = string.Empty;
		prefab = string.Empty;
		overrideEnd = null;
	}

	public TimeSpan overrideTimeLeft
	{
		get
		{
			return (overrideEnd != null) ? overrideEnd.Value - ServerTime.GetCurrentUTCTime() : TimeSpan.Zero;
		}
	}

	/// <summary>
	/// Whether the store front lists the item; item kinds hide themselves by their own state.
	/// </summary>
	public virtual bool readyToShow
	{
		get
		{
			return true;
		}
	}

	protected static UnityEngine.Object FindObjectOfType(Type type)
	{
		return UnityEngine.Object.FindObjectOfType(type);
	}

	public virtual void Override(ShopConfigItem destShopConfigItem)
	{
		if (!string.IsNullOrEmpty(id))
		{
			destShopConfigItem.id = id;
		}
		if (!string.IsNullOrEmpty(nameId))
		{
			destShopConfigItem.nameId = nameId;
		}
		if (!string.IsNullOrEmpty(prefab))
		{
			destShopConfigItem.prefab = prefab;
		}
		if (overrideEnd != null)
		{
			destShopConfigItem.overrideEnd = overrideEnd;
		}
	}

	public virtual ShopConfigItem Clone()
	{
		ShopConfigItem item = new ShopConfigItem();
		Override(item);
		return item;
	}

	public virtual string GetDescription()
	{
		return "id = " + id + " name id = " + nameId + " prefab = " + prefab;
	}
}
