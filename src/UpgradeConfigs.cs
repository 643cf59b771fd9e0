/*
 * Reads an upgrade override XML document. The UpgradesOverride root holds an overrides list, and
 * each override element carries base timing info plus an upgrades node whose armor and weapon
 * children each become an UpgradeData entry. Loading walks the nodes by hand with XPath-style
 * queries, and a logger named "Upgrades" gates printing.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;

public class UpgradeOverride
{
	[XmlArrayItem("override")]
	[XmlArray("overrides")]
	public List<Override> overrides;
	
	public UpgradeOverride()
	{
	}
	
	private void Print()
	{
		// Printing is skipped unless the logger has INFO enabled.
		if (!LoggerSingleton<UpgradeConfigLogger>.IsEnabledFor(UnityLogger.LoggerLevel.INFO))
			return;
		
		for (int i = 0; i < overrides.Count; i++)
			overrides[i].Print();
	}
	
	public class Override : BaseTimingInfo
	{
		[XmlElement("upgrades")]
		public List<UpgradeData> weaponConfigs;
		public List<UpgradeData> armorConfigs;

		public Override()
		{
		}
		
		public override void Print()
		{
			base.Print();
		}

		public override void Load(XmlNode nodeOverride)
		{
			base.Load(nodeOverride);
			XmlNode nodeWeaponConfigs = nodeOverride.SelectSingleNode("upgrades");

			// Both lists are rebuilt on every Load, so loading again replaces entries rather than
			// appending. Armor entries are read before weapon entries.
			armorConfigs = new List<UpgradeData>();

			XmlNodeList nodeArmor = nodeWeaponConfigs.SelectNodes("armor");
			foreach (XmlNode node in nodeArmor)
			{
				UpgradeData upgradeData = new UpgradeData();
				upgradeData.Init(node);
				armorConfigs.Add(upgradeData);
			}

			weaponConfigs = new List<UpgradeData>();
			XmlNodeList nodeWeapons = nodeWeaponConfigs.SelectNodes("weapon");
			foreach (XmlNode node in nodeWeapons)
			{
				UpgradeData upgradeData = new UpgradeData();
				upgradeData.Init(node);
				weaponConfigs.Add(upgradeData);
			}
		}
	}
	
	public static UpgradeOverride Load(XmlDocument doc)
	{
		UpgradeOverride upgradeOverride = new UpgradeOverride();

		XmlNode nodeRoot = doc["UpgradesOverride"];
		XmlNode nodeOverrides = nodeRoot.SelectSingleNode("overrides");

		// Each override element becomes one Override, kept in document order.
		upgradeOverride.overrides = new List<Override>();
		XmlNodeList nodes = nodeOverrides.SelectNodes("override");
		foreach (XmlNode node in nodes)
		{
			Override groupOverride = new Override();
			groupOverride.Load(node);
			upgradeOverride.overrides.Add(groupOverride);
		}

		return upgradeOverride;
	}
}

public class UpgradeConfigLogger : LoggerSingleton<UpgradeConfigLogger>
{
	public UpgradeConfigLogger()
	{
		SetLoggerName("Upgrades");
	}
};
