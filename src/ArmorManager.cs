using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The player's and the enemies' armors (Armor.xml, plus seasonal_armor.xml while seasonal content
/// is allowed) and the armor upgrade trees (the armor entries of Upgrades.xml), with the nodes each
/// armor has bought saved under "Upgrade.Armor.{id}".
/// </summary>
public class ArmorManager
{
	private List<ArmorData> _playerArmors = new List<ArmorData>();

	private List<ArmorData> _seasonalArmors = new List<ArmorData>();

	private List<ArmorData> _enemyArmors = new List<ArmorData>();

	private List<UpgradeData> _upgrades = new List<UpgradeData>();

	private Dictionary<int, List<string>> _armorUpgrades = new Dictionary<int, List<string>>();

	public ArmorManager()
	{
		LoadConfig();
	}

	/// <summary>
	/// Reads the configs and the saved state afresh, as after a cloud load.
	/// </summary>
	public void LoadConfig()
	{
		XmlDocument armorConfig = Utils.LoadXMLConfig("Assets/Configs/XML/Armor.xml");
		_playerArmors = LoadArmors(armorConfig, "armors/playerArmors/armor", true);
		_enemyArmors = LoadArmors(armorConfig, "armors/enemyArmors/armor", false);
		_seasonalArmors = new List<ArmorData>();
		_upgrades = new List<UpgradeData>();
		foreach (XmlNode node in Utils.LoadXMLConfig("Assets/Configs/XML/Upgrades.xml")["upgrades"].SelectNodes("armor"))
		{
			UpgradeData upgrade = new UpgradeData();
			upgrade.Init(node);
			_upgrades.Add(upgrade);
		}
		ReloadStoreConfig(UpgradeOverride.Load(Utils.LoadXMLConfig("Assets/Configs/XML/UpgradesOverride.xml")));
		_armorUpgrades = new Dictionary<int, List<string>>();
		foreach (ArmorData armor in _playerArmors)
		{
			List<string> points = StorageHelper.ReadXml(string.Format("Upgrade.Armor.{0}", armor.Id), new List<string>());
			_armorUpgrades[armor.Id] = new List<string>();
			foreach (string point in points)
			{
				if (!_armorUpgrades[armor.Id].Contains(point))
				{
					_armorUpgrades[armor.Id].Add(point);
					ApplyUpgradePoint(armor.Id, point);
				}
			}
		}
	}

	private List<ArmorData> LoadArmors(XmlDocument config, string xpath, bool isPlayerArmor)
	{
		List<ArmorData> armors = new List<ArmorData>();
		foreach (XmlNode node in config.SelectNodes(xpath))
		{
			ArmorData armor = new ArmorData();
			armor.Init(node);
			if (isPlayerArmor)
			{
				armor.LoadSave(Singleton.PlayerData.MaxHealth);
			}
			armors.Add(armor);
		}
		return armors;
	}

	public void ReloadStoreConfig(UpgradeOverride upgradeOverride)
	{
		foreach (UpgradeData upgrade in _upgrades)
		{
			upgrade.Override(upgradeOverride, false, upgrade.ItemID);
		}
	}

	/// <summary>
	/// Seasonal armors join the player's armors while allowed and leave them otherwise.
	/// </summary>
	public void SeasonalContentReload(bool allowedSeasonableContent)
	{
		_playerArmors.RemoveAll(armor => _seasonalArmors.Contains(armor));
		_seasonalArmors = allowedSeasonableContent ? LoadArmors(Utils.LoadXMLConfig("Assets/Configs/XML/seasonal_armor.xml"), "armors/playerArmors/armor", true) : new List<ArmorData>();
		_playerArmors.AddRange(_seasonalArmors);
	}

	public ArmorData GetPlayerArmorById(int id)
	{
		return _playerArmors.Find(armor => armor.Id == id);
	}

	public ArmorData GetEnemyArmorById(int id)
	{
		return _enemyArmors.Find(armor => armor.Id == id);
	}

	/// <summary>
	/// Every player armor follows a new player max health.
	/// </summary>
	public void SetNewValues(float playerMaxHealth)
	{
		foreach (ArmorData armor in _playerArmors)
		{
			armor.SetNewValues(playerMaxHealth);
		}
	}

	public UpgradeData GetItemUpgradeById(int id)
	{
		return _upgrades.Find(upgrade => upgrade.ItemID == id);
	}

	public bool IsArmorUpgradeable(int id)
	{
		return GetItemUpgradeById(id) != null;
	}

	public bool UpgradeIsOnSaleForArmorID(int id)
	{
		UpgradeData upgrade = GetItemUpgradeById(id);
		return upgrade != null && upgrade.IsOnSale();
	}

	/// <summary>
	/// Null when the armor has no bought nodes, as the weapon lookup gives.
	/// </summary>
	public List<string> GetArmorUpgradedPointsByArmorID(int armorId)
	{
		List<string> points;
		_armorUpgrades.TryGetValue(armorId, out points);
		return (points != null && points.Count > 0) ? points : null;
	}

	/// <summary>
	/// Saves the bought node and applies its changes to the armor and the player.
	/// </summary>
	public void AddArmorUpgradedPointByArmorID(int armorId, string point)
	{
		List<string> points;
		if (!_armorUpgrades.TryGetValue(armorId, out points))
		{
			points = new List<string>();
			_armorUpgrades[armorId] = points;
		}
		points.Add(point);
		StorageManagerCached.WriteCachedNoDirty(string.Format("Upgrade.Armor.{0}", armorId), points);
		ApplyUpgradePoint(armorId, point);
	}

	private void ApplyUpgradePoint(int armorId, string position)
	{
		ArmorData armor = GetPlayerArmorById(armorId);
		UpgradeData upgrade = GetItemUpgradeById(armorId);
		UpgradePoint point = (upgrade != null) ? upgrade.UpgradePoints.Find(p => p.StringPosition == position) : null;
		if (armor == null || point == null)
		{
			return;
		}
		point.SetPurchased();
		foreach (UpgradePoint.UpgradeableParams param in point.UpgradeableParameters)
		{
			armor.Upgrade(param);
		}
		armor.SetNewValues(Singleton.PlayerData.MaxHealth);
		if (point.BonusHP > 0f)
		{
			Singleton.PlayerData.SetMaxHealth(Singleton.PlayerData.MaxHealth + point.BonusHP);
		}
	}
}
