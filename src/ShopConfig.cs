using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// The store read from Stores.xml: every item, each under the element named by its class's
/// XmlType, and the groups that list them. groups holds the unlocked ones of rawGroups.
/// </summary>
public class ShopConfig
{
	public List<ShopConfigItem> items = new List<ShopConfigItem>();

	public List<ShopConfigGroup> rawGroups = new List<ShopConfigGroup>();

	public List<ShopConfigGroup> groups = new List<ShopConfigGroup>();

	private static Dictionary<string, Type> _itemTypes;

	private static Dictionary<string, XmlSerializer> _serializers = new Dictionary<string, XmlSerializer>();

	/// <summary>
	/// The item element names, taken from the XmlType of every ShopConfigItem class.
	/// </summary>
	private static Dictionary<string, Type> ItemTypes
	{
		get
		{
			if (_itemTypes == null)
			{
				_itemTypes = new Dictionary<string, Type>();
				foreach (Type t in typeof(ShopConfigItem).Assembly.GetTypes())
				{
					XmlTypeAttribute attr = (XmlTypeAttribute)Attribute.GetCustomAttribute(t, typeof(XmlTypeAttribute), false);
					if (attr != null && !t.IsAbstract && typeof(ShopConfigItem).IsAssignableFrom(t))
					{
						_itemTypes[attr.TypeName] = t;
					}
				}
			}
			return _itemTypes;
		}
	}

	/// <summary>
	/// The serializer of an item element, made once. The nullable sale price can't be an XML
	/// attribute to the serializer, so it is read by hand.
	/// </summary>
	private static XmlSerializer GetSerializer(string elementName, Type type)
	{
		XmlSerializer serializer;
		if (!_serializers.TryGetValue(elementName, out serializer))
		{
			XmlAttributeOverrides overrides = new XmlAttributeOverrides();
			XmlAttributes ignore = new XmlAttributes();
			ignore.XmlIgnore = true;
			overrides.Add(typeof(InventoryShopItem), "salePrice", ignore);
			// Properties with a private setter (such as a bundle's Turret) are state, not config.
			for (Type t = type; t != typeof(object); t = t.BaseType)
			{
				foreach (System.Reflection.PropertyInfo p in t.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (p.GetSetMethod() == null && p.GetSetMethod(true) != null)
					{
						overrides.Add(t, p.Name, ignore);
					}
				}
			}
			serializer = new XmlSerializer(type, overrides, new Type[0], new XmlRootAttribute(elementName), null);
			_serializers[elementName] = serializer;
		}
		return serializer;
	}

	/// <summary>
	/// Reads the item elements under a node; elements of no known item class are skipped.
	/// </summary>
	public static List<ShopConfigItem> LoadItems(XmlNode itemsNode)
	{
		List<ShopConfigItem> list = new List<ShopConfigItem>();
		foreach (XmlNode node in itemsNode.ChildNodes)
		{
			Type type;
			if (node.NodeType == XmlNodeType.Element && ItemTypes.TryGetValue(node.Name, out type))
			{
				ShopConfigItem item = (ShopConfigItem)GetSerializer(node.Name, type).Deserialize(new XmlNodeReader(node));
				InventoryShopItem inventoryItem = item as InventoryShopItem;
				if (inventoryItem != null)
				{
					inventoryItem.salePrice = XmlHelper.GetNullableIntAttribute(node, "salePrice");
				}
				list.Add(item);
			}
		}
		return list;
	}

	public static ShopConfig Load(XmlDocument doc)
	{
		ShopConfig config = new ShopConfig();
		XmlNode root = doc["store"];
		config.items = LoadItems(root["items"]);
		foreach (XmlNode groupNode in root["groups"].SelectNodes("group"))
		{
			ShopConfigGroup group = new ShopConfigGroup();
			group.Init(groupNode);
			foreach (ShopConfigGroup.Reference r in group.rawItemRefs)
			{
				r.item = config.FindItemById(r.itemId);
			}
			config.rawGroups.Add(group);
		}
		return config;
	}

	public ShopConfigItem FindItemById(string id)
	{
		return items.Find(item => item.id == id);
	}

	public ShopConfigGroup FindGroup(string id)
	{
		return groups.Find(group => group.id == id);
	}
}
