using System.Xml;

/// <summary>
/// A helmet from Armor.xml. Its health is a share of the player's max health ("health" is the
/// percent); the purchased, seen and health state is kept under "Player.Armor.{Id}" keys.
/// </summary>
public class ArmorData
{
	public int Id;

	public string NameId = string.Empty;

	public string FullPrefab = string.Empty;

	public string ReducedPrefab = string.Empty;

	public string StorePrefab = string.Empty;

	public string PrizeTextId = string.Empty;

	public float HealthPercent;

	public float BaseMaxHealth;

	public float MaxHealth;

	public float BonusHealth;

	public float ConstantMaxHealth;

	public float ConstantDamageReduction;

	public float DamageBonus = 1f;

	public float ScoringBonus = 1f;

	public ArmorBonusInfo ArmorBonusInfo;

	private float _health;

	private bool _purchased;

	private bool _discovered;

	private bool _isPlayerArmor;

	public void Init(XmlNode node)
	{
		Id = XmlHelper.GetIntAttribute(node, "id");
		NameId = XmlHelper.GetStringAttribute(node, "nameId", string.Empty);
		FullPrefab = XmlHelper.GetStringAttribute(node, "fullPrefab", string.Empty);
		ReducedPrefab = XmlHelper.GetStringAttribute(node, "reducedPrefab", string.Empty);
		StorePrefab = XmlHelper.GetStringAttribute(node, "storePrefab", string.Empty);
		PrizeTextId = XmlHelper.GetStringAttribute(node, "prizeTextId", string.Empty);
		HealthPercent = XmlHelper.GetFloatAttribute(node, "health");
		BonusHealth = XmlHelper.GetFloatAttribute(node, "bonusHealth");
		ConstantMaxHealth = XmlHelper.GetFloatAttribute(node, "constantMaxHealth");
		ConstantDamageReduction = XmlHelper.GetFloatAttribute(node, "constantDamageReduction");
		DamageBonus = XmlHelper.GetFloatAttribute(node, "damageBonus", 1f);
		ScoringBonus = XmlHelper.GetFloatAttribute(node, "scoringBonus", 1f);
		if (node["bonus"] != null)
		{
			ArmorBonusInfo = new ArmorBonusInfo(node["bonus"]);
		}
	}

	/// <summary>
	/// Reads the saved state of a player's armor; max health follows the player's max health.
	/// </summary>
	public void LoadSave(float playerMaxHealth)
	{
		_isPlayerArmor = true;
		SetNewValues(playerMaxHealth);
		_purchased = StorageHelper.ReadBool(Key("Purchased"), false);
		_discovered = StorageHelper.ReadBool(Key("Discovered"), false);
		MaxHealth = StorageHelper.ReadXml(Key("MaxHealth"), BaseMaxHealth);
		_health = StorageHelper.ReadXml(Key("Health"), MaxHealth);
	}

	private string Key(string name)
	{
		return string.Format("Player.Armor.{0}.{1}", Id, name);
	}

	/// <summary>
	/// Rescales the armor to a new player max health, keeping the share of health it has left.
	/// </summary>
	public void SetNewValues(float playerMaxHealth)
	{
		float newBase = HealthPercent / 100f * playerMaxHealth;
		float scale = (BaseMaxHealth > 0f) ? newBase / BaseMaxHealth : 1f;
		BaseMaxHealth = newBase;
		MaxHealth = (MaxHealth > 0f) ? MaxHealth * scale : newBase;
		_health = (_health > 0f) ? _health * scale : 0f;
	}

	public float Health
	{
		get
		{
			return _health;
		}
		set
		{
			_health = value;
			if (!_isPlayerArmor)
			{
				return;
			}
			StorageManagerCached.WriteCachedNoDirty(Key("Health"), _health);
			StorageManagerCached.WriteCachedNoDirty(Key("MaxHealth"), MaxHealth);
		}
	}

	/// <summary>
	/// Share of health left, 1 for an armor without health.
	/// </summary>
	public float Durability
	{
		get
		{
			return (MaxHealth > 0f) ? _health / MaxHealth : 1f;
		}
	}

	public bool Purchased
	{
		get
		{
			return _purchased;
		}
	}

	public bool Equipped
	{
		get
		{
			return Singleton.PlayerData.CurrentArmor != null && Singleton.PlayerData.CurrentArmor.Id == Id;
		}
	}

	/// <summary>
	/// A bought armor is at full health and has one more use.
	/// </summary>
	public void Purchase()
	{
		_purchased = true;
		StorageManagerCached.WriteCached(Key("Purchased"), _purchased);
		Singleton.PlayerData.SetArmorUsesCount(Id, Singleton.PlayerData.GetArmorUsesCount(Id) + 1);
		Health = MaxHealth;
	}

	public bool IsDiscover()
	{
		return _discovered;
	}

	public void Discover()
	{
		_discovered = true;
		StorageManagerCached.WriteCached(Key("Discovered"), _discovered);
	}

	/// <summary>
	/// A copy with its own health, for an enemy wearing it.
	/// </summary>
	public object Clone()
	{
		return MemberwiseClone();
	}

	/// <summary>
	/// Applies one bought upgrade node's change to the armor.
	/// </summary>
	public void Upgrade(UpgradePoint.UpgradeableParams param)
	{
		float value = float.Parse(param.UpgradeableValue, System.Globalization.CultureInfo.InvariantCulture);
		switch (param.Name)
		{
		case "health":
			HealthPercent += value;
			break;
		case "damageBonus":
			DamageBonus += value;
			break;
		case "scoringBonus":
			ScoringBonus += value;
			break;
		}
	}
}
