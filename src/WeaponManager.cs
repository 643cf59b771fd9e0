/*
 * Loads weapon, turret, AI weapon, upgrade and AI shooting configuration from XML and keeps the
 * resulting data objects in typed lists. The constructor runs the whole load: it builds the
 * tag-to-factory table, reads upgrades, creates weapons through the factories, then replays each
 * weapon's saved upgrade points onto it. Purchased upgrade points are kept per weapon ID in a
 * dictionary that mirrors the stored "Upgrade.Weapon.{id}" lists. Applying a point marks it
 * purchased, pushes its parameters into the weapon and may raise the player's max health. The
 * class also answers lookups against the shop configuration, per-group GUI stat maxima,
 * affordability of upgrades and weight sums over the player weapons.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class WeaponManager
{
    /// <summary>
    /// Holds the largest GUI stat values seen among the weapons of one shop group, so each stat can
    /// be shown relative to that group's best.
    /// </summary>
    public class WeaponGUIParameters
    {
        public int MaxGUIDamage = 0;
        public int MaxGUIAccuracy = 0;
        public int MaxGUIRange = 0;
        public int MaxGUIFireRate = 0;
        public int MaxGUIClipSize = 0;

        public WeaponGUIParameters()
        {
            
        }
    }

    /// <summary>
    /// Pairs an XPath, relative to the weapons root node, with the factory that builds data from
    /// each matching node.
    /// </summary>
    private class WeaponDataCreator
    {
        public string _tagName;
        /// <summary>
        /// Each factory also appends the new object to one of the manager's typed lists, so callers
        /// need not store what it returns.
        /// </summary>
        public CreateWeaponData _creator;

        public WeaponDataCreator(string tagName, CreateWeaponData creator)
        {
            _tagName = tagName;
            _creator = creator;
        }

        public delegate BaseWeaponData CreateWeaponData(XmlNode node);
    }

	/// <summary>
	/// Weapon ID mapped to the purchased upgrade point positions, in the same form as the stored
	/// "Upgrade.Weapon.{id}" lists.
	/// </summary>
	private Dictionary<int,List<string>> _weaponUpgrades = new Dictionary<int,List<string>>();

    List<UpgradeData> _upgrades = new List<UpgradeData>();
    List<WeaponDataCreator> _weaponDataCreaters = new List<WeaponDataCreator>();

    List<PlayerWeaponData> _weapons = new List<PlayerWeaponData>();
	List<TurretData> _turrets = new List<TurretData>();
	List<AIHumanWeaponData> _aiHumanWeapons = new List<AIHumanWeaponData>();
    List<AIHumanShootingParameters> _aiHumanShootingParameters = new List<AIHumanShootingParameters>();
    List<WeaponGroup> _aiHumanWeaponGroups = new List<WeaponGroup>();

    /// <summary>
    /// Keyed by shop group id and filled by FindMaxWeaponGUIParameters during Init.
    /// </summary>
    Dictionary<String, WeaponGUIParameters> _weaponGUIParameters = new Dictionary<string,WeaponGUIParameters>();

    public WeaponManager()
    {
        // Must run first: LoadWeaponsFromConfig, reached through Init, iterates the creator table.
        InitWeaponCreators();

        Init();
    }

	public bool IsNullUpgrades()
	{
		// True when the dictionary exists but holds no entries.
		return null != _weaponUpgrades && 0 == _weaponUpgrades.Count;
	}
	
	public List<string> GetWeaponUpgradedPointsByWeaponID(int weaponID)
	{
		List<string> weaponUpgrades = new List<string>();
		// TryGetValue overwrites the out value with null when the ID is absent, so the result is
		// null, not an empty list, for a weapon with no recorded points.
		_weaponUpgrades.TryGetValue(weaponID,out weaponUpgrades);
		return weaponUpgrades;
	}
	
	/// <summary>
	/// Replaces the whole recorded list and applies every given point to the weapon; calling it
	/// again with the same points applies them again. It does not write to storage.
	/// </summary>
	public void AddWeaponUpgradedPointsByWeaponID(int weaponID,List<String> values)
	{
		if(null != _weaponUpgrades)
		{
			if(_weaponUpgrades.ContainsKey(weaponID))
			{
				_weaponUpgrades.Remove(weaponID);
			}
			
			_weaponUpgrades.Add(weaponID,values);

            SetForWeaponUpgradedParametersById(weaponID, values);
        }
	}

    /// <summary>
    /// Appends one point to the recorded list, saves the list, applies only that point, then puts
    /// the list back in the dictionary. A point already in the list is appended again.
    /// </summary>
    public void AddWeaponUpgradedPointByWeaponID(int weaponID, string point)
	{
        if (null != _weaponUpgrades)
        {
            List<string> weaponUpgrades = new List<string>();
            if (_weaponUpgrades.ContainsKey(weaponID))
            {
                // Reuses the existing list so the new point is added to what is already recorded.
                _weaponUpgrades.TryGetValue(weaponID, out weaponUpgrades);
                _weaponUpgrades.Remove(weaponID);
            }

            weaponUpgrades.Add(point);
            // Saves through the cache without marking it dirty.
            StorageManagerCached.WriteCachedNoDirty(String.Format("Upgrade.Weapon.{0}", weaponID), weaponUpgrades);

            SetForWeaponUpgradedParametersById(weaponID, point);

            _weaponUpgrades.Add(weaponID, weaponUpgrades);
        }

	}

	public List<UpgradeData> Upgrades
    {
        get { return _upgrades; }
        set { _upgrades = value; }
    }

    public List<PlayerWeaponData> Weapons
    {
        get { return _weapons; }
        set { _weapons = value; }
    }

	public List<TurretData> Turrets
	{
		get
		{
			return _turrets;
		}
		private set
		{
			_turrets = value;
		}
	}

	public List<AIHumanWeaponData> AIHumanWeapons
	{
		get
		{
			return _aiHumanWeapons;
		}
		private set
		{	
			_aiHumanWeapons = value;
		}
	}

    public List<AIHumanShootingParameters> AIHumanShootingParameters
    {
        get
        {
            return _aiHumanShootingParameters;
        }
        private set
        {
            _aiHumanShootingParameters = value;
        }
    }

	/// <summary>
	/// True when at least one upgrade point is unlocked, not yet bought, and affordable at its
	/// current price. With no recorded points, only points whose parent is the start position
	/// count. With recorded points, a point counts if it is not bought and its parent is either
	/// bought or the start position.
	/// </summary>
	public bool IsWeaponHasAvailableUpgrade(int weaponID)
	{
		bool isAvailableUpgrade = false;
		UpgradeData upgrade = GetItemUpgradeById(weaponID);
		List<string> weaponPoints = GetWeaponUpgradedPointsByWeaponID(weaponID);
		
		if(null != upgrade)
		{
			for (int i = 0; i < upgrade.UpgradePoints.Count; i++) 
			{
				// No purchases yet: only points hanging directly off the start position can be
				// bought.
				if(null == weaponPoints && upgrade.UpgradePoints[i].StringParentPosition != upgrade.StringStartPosition)
				{
					continue;
				}
				
				if(null != weaponPoints && weaponPoints.Find(
					delegate(string pt) 
					{	
						return pt == upgrade.UpgradePoints[i].StringPosition; 
					})
				   != null
				   )
				{
					continue;
				}

				if(null != weaponPoints && weaponPoints.Find(
					delegate(string pt) 
					{	
						return pt == upgrade.UpgradePoints[i].StringParentPosition; 
					})
				   == null && upgrade.UpgradePoints[i].StringParentPosition != upgrade.StringStartPosition
				   )
				{
					continue;
				}

                // The sale price replaces the normal price while the point reports it is on sale.
                // For example, with price 100, sale price 60 and 70 currency, the point is
                // affordable.
                int price = upgrade.UpgradePoints[i].Price;
                if (upgrade.UpgradePoints[i].IsOnSale())
                {
                    price = upgrade.UpgradePoints[i].SalePrice.Value;
                }

                if (price <= Singleton.PlayerData.AxisCurrency)
                {
                    return true;
                }
			}
		}
		
		// Still false here; a true result returns from inside the loop.
		return isAvailableUpgrade;
	}

    public WeaponGUIParameters GetWeaponGUIParametersByGroupID(String groupID)
    {
        WeaponGUIParameters p = null;
        _weaponGUIParameters.TryGetValue(groupID, out p);

        return p;
    }

    public ShopConfigGroup GetShopGroupByWeaponId(int id)
	{
        return GetShopGroupByWeaponId(id.ToString());
    }

    /// <summary>
    /// Searches rawGroups and accepts any InventoryShopItem whose gameId matches. The first
    /// matching group is returned, or null.
    /// </summary>
    public ShopConfigGroup GetShopGroupByWeaponId(string id)
    {
        foreach (ShopConfigGroup group in Singleton.ShopData.shopConfig.rawGroups)
        {
            if (group.rawItemRefs == null)
                continue;

            InventoryShopItem item = null;
            foreach (ShopConfigGroup.Reference rawItemRef in group.rawItemRefs)
            {
                item = rawItemRef.item as InventoryShopItem;
                if (item != null && item.gameId == id)
                {
                    return group;
                }
            }
        }

        return null;
    }

    public List<ShopConfigGroup> GetAllShopGroupsByWeaponId(int id)
    {
        return GetAllShopGroupsByWeaponId(id.ToString());
    }

    /// <summary>
    /// Unlike GetShopGroupByWeaponId, only weapon and turret shop items are matched. A group is
    /// added once for each matching reference, so it can appear more than once.
    /// </summary>
    public List<ShopConfigGroup> GetAllShopGroupsByWeaponId(string id)
    {
        List<ShopConfigGroup> l = new List<ShopConfigGroup>();
        foreach (ShopConfigGroup group in Singleton.ShopData.shopConfig.rawGroups)
        {
            if (group.rawItemRefs == null)
                continue;

            InventoryShopItem item = null;
            foreach (ShopConfigGroup.Reference rawItemRef in group.rawItemRefs)
            {
                if (!(rawItemRef.item is WeaponShopItem) &&
                    !(rawItemRef.item is TurretShopItem))
                    continue;

                item = rawItemRef.item as InventoryShopItem;
                if (item != null && item.gameId == id)
                {
                    l.Add(group);
                }
            }
        }

        return l;
    }

    public InventoryShopItem GetShopItemByWeaponId(int id)
    {
        return GetShopItemByWeaponId(id.ToString());
    }

    /// <summary>
    /// Searches groups rather than rawGroups and returns the first weapon or turret item whose
    /// gameId equals the ID string.
    /// </summary>
    public InventoryShopItem GetShopItemByWeaponId(string id)
	{
		foreach (ShopConfigGroup group in Singleton.ShopData.shopConfig.groups)
		{
			if (group.rawItemRefs == null)
				continue;
			
			InventoryShopItem item = null;
			foreach (ShopConfigGroup.Reference rawItemRef in group.rawItemRefs)
			{
                if (!(rawItemRef.item is WeaponShopItem) && 
                    !(rawItemRef.item is TurretShopItem))
                    continue;

                item = rawItemRef.item as InventoryShopItem;
                if (item != null && item.gameId == id)
				{
					return item;
				}
			}
		}
		
		return null;
	}

    /// <summary>
    /// GUI maxima are computed only after LoadConfig, because they read every created weapon and
    /// turret and look them up in the shop configuration.
    /// </summary>
    private void Init()
    {
        LoadConfig();

		if (null != _weapons)
		{
			foreach (PlayerWeaponData weapon in _weapons)
			{
				if (weapon != null)
					FindMaxWeaponGUIParameters(weapon);
			}
        }

		if (null != _turrets)
		{
			foreach (TurretData turret in _turrets)
			{
				// Turrets go through the PlayerWeaponData overload, so their stats count toward
				// the same group maxima.
				if (turret != null)
					FindMaxWeaponGUIParameters(turret);
			}
		}
    }

    /// <summary>
    /// Adds one AIHumanShootingParameters object per AIHumanShootingParams node. A null or empty
    /// argument skips loading.
    /// </summary>
    void LoadShootingParams(String doc)
    {
        if (doc == null || doc == String.Empty)
            return;

        XmlDocument configRoot = Utils.LoadXMLConfig("Assets/Configs/XML/AIHumanShootingParameters.xml");
        if (configRoot == null)
            return;

        XmlNodeList paramsList = configRoot.SelectNodes("AIHumanShootingParameters/AIHumanShootingParams");
        if (paramsList == null)
            return;

        foreach (XmlNode pNode in paramsList)
        {
            AIHumanShootingParameters p = new AIHumanShootingParameters();
            p.Load(pNode);
            _aiHumanShootingParameters.Add(p);
        }
    }
	
	/// <summary>
	/// Upgrades are loaded before weapons because LoadWeaponsFromConfig uses GetItemUpgradeById for
	/// GUI power and for replaying saved points.
	/// </summary>
	void LoadConfig()
	{
		LoadUpgradeFromConfig();

        XmlDocument configRoot = Utils.LoadXMLConfig("Assets/Configs/XML/Weapons.xml");

        XmlNode weaponsNode = configRoot["weapons"];

        LoadWeaponsFromConfig(weaponsNode);

        LoadAIHumanWeaponGroups("Assets/Configs/XML/AIHumanWeaponGroups.xml");
        LoadShootingParams("Assets/Configs/XML/AIHumanShootingParameters.xml");
	}

	void LoadUpgradeFromConfig()
	{
		XmlDocument configRoot = Utils.LoadXMLConfig("Assets/Configs/XML/Upgrades.xml");
		
		XmlNode upgradesNode = configRoot["upgrades"];
		// Each "weapon" node under "upgrades" becomes one UpgradeData entry.
		XmlNodeList groups = upgradesNode.SelectNodes("weapon");
		foreach (XmlNode node in groups)
		{	
			UpgradeData upgrade = new UpgradeData();
			upgrade.Init(node);
			_upgrades.Add(upgrade);
		}

        
        // Overrides are applied after the base upgrades are loaded, since ReloadStoreConfig looks
        // entries up in _upgrades.
        XmlDocument upgradeOverridesRoot = Utils.LoadXMLConfig("Assets/Configs/XML/UpgradesOverride.xml");
        UpgradeOverride upgradeOvr = UpgradeOverride.Load(upgradeOverridesRoot);
        ReloadStoreConfig(upgradeOvr);
	}

    /// <summary>
    /// For every weapon config in every override, finds the loaded upgrade with the same ItemID and
    /// calls Override on it.
    /// </summary>
    public void ReloadStoreConfig(UpgradeOverride upgradeOverride)
    {
        foreach (UpgradeOverride.Override ovr in upgradeOverride.overrides)
        {
            foreach (UpgradeData conf in ovr.weaponConfigs)
            {
                var data = conf;
                UpgradeData upd = _upgrades.Find(upgr => upgr.ItemID == data.ItemID);
                upd = upd.Override(upgradeOverride, true, upd.ItemID);
            }
        }
    }

    /// <summary>
    /// The new() constraint lets one generic method serve every PlayerWeaponData subtype in the
    /// creator table.
    /// </summary>
    private PlayerWeaponData CreatePlayerWeaponData<T>(XmlNode node) where T : PlayerWeaponData, new()
    {
        PlayerWeaponData data = new T();
        data.Init(node);
        _weapons.Add(data);
        return data;
    }

    private AIHumanWeaponData CreateAIHumanWeaponData<T>(XmlNode node) where T : AIHumanWeaponData, new()
    {
        AIHumanWeaponData data = new T();
        data.Init(node);
        _aiHumanWeapons.Add(data);
        return data;
    }
    
    private TurretData CreateTurretWeaponData<T>(XmlNode node) where T : TurretData, new()
    {
        TurretData data = new T();
        data.Init(node);
        _turrets.Add(data);
        return data;
    }

    /// <summary>
    /// Order matters: LoadWeaponsFromConfig walks this list in sequence, so player weapons are
    /// created before AI weapons and turrets.
    /// </summary>
    private void InitWeaponCreators()
    {
        _weaponDataCreaters = new List<WeaponDataCreator>();

        _weaponDataCreaters.Add(new WeaponDataCreator("firearms/shooterWeapon", CreatePlayerWeaponData<ShooterPlayerWeaponData>));
        _weaponDataCreaters.Add(new WeaponDataCreator("firearms/bazookaWeapon", CreatePlayerWeaponData<BazookaPlayerWeaponData>));
        _weaponDataCreaters.Add(new WeaponDataCreator("firearms/antiGravityWeapon", CreatePlayerWeaponData<AntiGravityPlayerWeaponData>));
        _weaponDataCreaters.Add(new WeaponDataCreator("firearms/flamethrowerWeapon", CreatePlayerWeaponData<FlamePlayerWeaponData>));
        _weaponDataCreaters.Add(new WeaponDataCreator("firearms/freezeWeapon", CreatePlayerWeaponData<FreezePlayerWeaponData>));
        _weaponDataCreaters.Add(new WeaponDataCreator("firearms/psychoWeapon", CreatePlayerWeaponData<PsychoPlayerWeaponData>));
        _weaponDataCreaters.Add(new WeaponDataCreator("firearms/railgunWeapon", CreatePlayerWeaponData<RailgunPlayerWeaponData>));
        _weaponDataCreaters.Add(new WeaponDataCreator("firearms/teslaCoilWeapon", CreatePlayerWeaponData<TeslaCoilPlayerWeaponData>));
        _weaponDataCreaters.Add(new WeaponDataCreator("firearms/xrayWeapon", CreatePlayerWeaponData<XRayPlayerWeaponData>));      
        
        _weaponDataCreaters.Add(new WeaponDataCreator("aiFirearms/aiWeapon", CreateAIHumanWeaponData<AIHumanWeaponData>));

        _weaponDataCreaters.Add(new WeaponDataCreator("turrets/turret", CreateTurretWeaponData<TurretData>));
    }

	/// <summary>
	/// For each creator, builds data from every node matching its tag. Player weapons and turrets
	/// get their max GUI power, and then any saved upgrade points are replayed. AI human weapons
	/// are created but skip both steps.
	/// </summary>
	void LoadWeaponsFromConfig(XmlNode weaponsRoot)
	{
        for (int i = 0; i < _weaponDataCreaters.Count; i++)
        {
            XmlNodeList nodeList = weaponsRoot.SelectNodes(_weaponDataCreaters[i]._tagName);

            foreach (XmlNode node in nodeList)
            {
                BaseWeaponData data = _weaponDataCreaters[i]._creator(node);

                if (data is AIHumanWeaponData)
                    continue;

                PlayerWeaponData weapon = data as PlayerWeaponData;
                if (null != weapon)
                {
                    UpgradeData weaponUpgrades = GetItemUpgradeById(data.Id);
                    // Max GUI power is the base value plus every "guiPower" value across all
                    // upgrade points. For example, base 40 with points adding 5 and 10 gives 55. A
                    // value that is not an integer makes int.Parse throw.
                    int maxGUIPower = weapon.ShopSubWeaponData.GUIPower;
                    if (null != weaponUpgrades)
                    {
                        for (int j = 0; j < weaponUpgrades.UpgradePoints.Count; j++)
                        {
                            for (int p = 0; p < weaponUpgrades.UpgradePoints[j].UpgradeableParameters.Count; p++)
                            {
                                if (weaponUpgrades.UpgradePoints[j].UpgradeableParameters[p].Name == "guiPower")
                                {
                                    maxGUIPower += int.Parse(weaponUpgrades.UpgradePoints[j].UpgradeableParameters[p].UpgradeableValue);
                                }
                            }
                        }
                    }

                    weapon.ShopSubWeaponData.SetMaxGUIPower(maxGUIPower);
                }
                
				//Weapons and turrets upgrade
				List<string> weaponPoints = StorageHelper.ReadXml<List<string>>(String.Format("Upgrade.Weapon.{0}",data.Id), new List<string>());
				if(null != weaponPoints && weaponPoints.Count > 0)
				{
                    // Removes duplicate stored entries while keeping their first-seen order, so
                    // ["A","B","A"] becomes ["A","B"]. This keeps a point from being applied
                    // twice.
                    List<string> uniquePoints = new List<string>();

                    for (int k = 0; k < weaponPoints.Count; ++k)
                    {
                        if (!uniquePoints.Contains(weaponPoints[k]))
                            uniquePoints.Add(weaponPoints[k]);
                    }

                    if (uniquePoints.Count > 0)
					    AddWeaponUpgradedPointsByWeaponID(data.Id, uniquePoints);
				}
			}
		}
	}

    public PlayerWeaponData GetWeaponById(int id)
    {
        return _weapons.Find(w => w.Id == id);
    }

	public TurretData GetTurretById(int id)
	{
		return _turrets.Find(t => t.Id == id);
	}

	public AIHumanWeaponData GetAIHumanWeaponById(int id)
	{
		return _aiHumanWeapons.Find(w => w.Id == id);
	}

    public AIHumanShootingParameters GetShootingParamsByID(String id)
    {
        // Matches on the string ID; the result is null when no entry has that ID.
        return AIHumanShootingParameters.Find(p => p.Id == id);
    }

    /// <summary>
    /// Returns a random entry of the group, or null for an unknown group or one with no entries.
    /// Unity's integer Random.Range excludes its upper bound, so every index is valid.
    /// </summary>
    public ShootingInfo GetShootingInfoByWeaponGroupId(int id)
    {
        WeaponGroup group = _aiHumanWeaponGroups.Find(g => g.groupID == id);

        if (group == null)
            return null;

        if (group.weaponParams == null || group.weaponParams.Count < 1)
            return null;

        return group.weaponParams[UnityEngine.Random.Range(0, group.weaponParams.Count)];
    }

	/// <summary>
	/// One possible weapon choice within an AI weapon group: the weapon ID plus the ID of the
	/// shooting parameters it should use.
	/// </summary>
	public class ShootingInfo
	{
        public int WeaponID = 0;
        public String ShootingParamsID = String.Empty;

		public ShootingInfo(int weaponID, String shootingParamsID)
        {
            WeaponID = weaponID;
			ShootingParamsID = shootingParamsID;
        }
	}

    private class WeaponGroup
    {
        public int groupID = 0;
        public List<ShootingInfo> weaponParams = new List<ShootingInfo>();
        public WeaponGroup()
        {
        }

        /// <summary>
        /// Same random pick as GetShootingInfoByWeaponGroupId, done from the group itself.
        /// </summary>
        public ShootingInfo GetShootingParams()
        {
            if (weaponParams.Count <= 0)
                return null;

            return weaponParams[UnityEngine.Random.Range(0, weaponParams.Count)];
        }
    }

	/// <summary>
	/// Resets purchase state on every player weapon and turret.
	/// </summary>
	public void ResetPurchaseEquip()
	{
		foreach (PlayerWeaponData weapon in _weapons)
		{
			weapon.ResetPurchaseEquip();
		}
		foreach (TurretData turret in _turrets)
		{
			turret.ResetPurchaseEquip();
		}
	}

    /// <summary>
    /// For every shop group containing this weapon, creates the group's entry on first sight and
    /// raises each stored maximum the weapon exceeds. Maxima start at 0, so stats at or below 0 are
    /// never recorded.
    /// </summary>
    private void FindMaxWeaponGUIParameters(PlayerWeaponData weapon)
    {
        WeaponGUIParameters parameters = null;

        List<ShopConfigGroup> groups = GetAllShopGroupsByWeaponId(weapon.Id);

        foreach (ShopConfigGroup group in groups)
        {
            if (group == null)
                continue;

            _weaponGUIParameters.TryGetValue(group.id, out parameters);

            if (parameters == null)
            {
                parameters = new WeaponGUIParameters();
                _weaponGUIParameters.Add(group.id, parameters);
            }

            if (weapon.GUIDamage > parameters.MaxGUIDamage)
                parameters.MaxGUIDamage = weapon.GUIDamage;

            if (weapon.GUIRange > parameters.MaxGUIRange)
                parameters.MaxGUIRange = weapon.GUIRange;

            if (weapon.GUIFireRate > parameters.MaxGUIFireRate)
                parameters.MaxGUIFireRate = weapon.GUIFireRate;

            if (weapon.GUIClipSize > parameters.MaxGUIClipSize)
                parameters.MaxGUIClipSize = weapon.GUIClipSize;

            if (weapon.GUIAccuracy > parameters.MaxGUIAccuracy)
                parameters.MaxGUIAccuracy = weapon.GUIAccuracy;

            _weaponGUIParameters[group.id] = parameters;
        }
    }

    public UpgradeData GetItemUpgradeById(int id)
    {
        return _upgrades.Find(w => w.ItemID == id);
    }

    public bool IsWeaponUpgradeable(int id)
    {
       // True when any upgrade entry has this ItemID.
       return _upgrades.Find(w => w.ItemID == id) != null;
    }

    private void SetForWeaponUpgradedParametersById(int id, List<string> upgradedPoints)
    {
        // Turret data is used when the ID is not a player weapon.
        PlayerWeaponData weapon = GetWeaponById(id) ?? GetTurretById(id);
        UpgradeData upgrade = GetItemUpgradeById(id);
        // Each listed point is looked up by position. A position that matches no point reaches
        // SetForWeaponUpgradedParameter as null and is ignored there.
        if (upgrade != null && upgradedPoints != null && upgradedPoints.Count > 0)
        {
            foreach (string point in upgradedPoints)
            {
                UpgradePoint upgradePoint = upgrade.UpgradePoints.Find(p => p.StringPosition == point);
                SetForWeaponUpgradedParameter(weapon, upgradePoint);
            }
        }
    }

    private void SetForWeaponUpgradedParametersById(int id, string upgradedPoint)
    {
        PlayerWeaponData weapon = GetWeaponById(id) ?? GetTurretById(id);
        UpgradeData upgrade = GetItemUpgradeById(id);
        if (upgrade != null)
        {
            UpgradePoint upgradePoint = upgrade.UpgradePoints.Find(p => p.StringPosition == upgradedPoint);
            if (upgradePoint != null)
            {
                SetForWeaponUpgradedParameter(weapon, upgradePoint);
            }
        }
    }

    /// <summary>
    /// Marks the point purchased, applies each of its parameters to the weapon, and adds any
    /// positive BonusHP to the player's max health. The effects add up, so applying the same point
    /// twice doubles them.
    /// </summary>
    private void SetForWeaponUpgradedParameter(PlayerWeaponData weapon, UpgradePoint upgradePoint)
    {
        if (upgradePoint != null)
        {
            upgradePoint.SetPurchased();

            foreach (UpgradePoint.UpgradeableParams upgradeableParam in upgradePoint.UpgradeableParameters)
            {
                weapon.Upgrade(upgradeableParam);
            }

            if (upgradePoint.BonusHP > 0.0f)
            {
                Singleton.PlayerData.SetMaxHealth(Singleton.PlayerData.MaxHealth + upgradePoint.BonusHP);
            }
        }
    }

    /// <summary>
    /// Writes an empty list for every upgradeable weapon and turret and starts a new dictionary.
    /// Only storage and the dictionary are reset; parameters already applied to weapon data, and
    /// max health, stay as they are.
    /// </summary>
    public void ClearAllUpgradesForWeapons()
    {
        foreach (PlayerWeaponData dat in Weapons)
        {
            if (IsWeaponUpgradeable(dat.Id))
            {
                StorageManagerCached.WriteCached(String.Format("Upgrade.Weapon.{0}", dat.Id), new List<string>());
            }
        }
		
		foreach (TurretData tur in Turrets)
        {
            if (IsWeaponUpgradeable(tur.Id))
            {
                StorageManagerCached.WriteCached(String.Format("Upgrade.Weapon.{0}", tur.Id), new List<string>());
            }
        }
        
        _weaponUpgrades = new Dictionary<int, List<string>>();
    }

	/// <summary>
	/// Buys every upgrade point not yet in a weapon's or turret's stored list, one call per point.
	/// Each call saves and applies that point immediately.
	/// </summary>
	public void PassAllUpgradesForWeapons()
	{
        foreach (PlayerWeaponData dat in Weapons)
        {
            if (IsWeaponUpgradeable(dat.Id))
            {
                List<UpgradePoint> listPoints = GetItemUpgradeById(dat.Id).UpgradePoints;
                // Read once before the loop. Points added in the loop are not re-read here, but
                // each position appears only once in listPoints.
                List<string> weaponUpgrades = StorageHelper.ReadXml<List<string>>(String.Format("Upgrade.Weapon.{0}", dat.Id), new List<string>());

                for (int i = 0; i < listPoints.Count; i++)
                {
                    if (weaponUpgrades.Find(pnt => pnt == listPoints[i].StringPosition) == null)
                    {
                        AddWeaponUpgradedPointByWeaponID(dat.Id, listPoints[i].StringPosition);
                    }
                }
            }
        }
		
		foreach (TurretData dat in Turrets)
        {
            if (IsWeaponUpgradeable(dat.Id))
            {
                List<UpgradePoint> listPoints = GetItemUpgradeById(dat.Id).UpgradePoints;
                List<string> weaponUpgrades = StorageHelper.ReadXml<List<string>>(String.Format("Upgrade.Weapon.{0}", dat.Id), new List<string>());

                for (int i = 0; i < listPoints.Count; i++)
                {
                    if (weaponUpgrades.Find(pnt => pnt == listPoints[i].StringPosition) == null)
                    {
                        AddWeaponUpgradedPointByWeaponID(dat.Id, listPoints[i].StringPosition);
                    }
                }
            }
        }
	}
	
	/// <summary>
	/// False when no upgrade entry exists for the ID; otherwise the entry's own sale state.
	/// </summary>
	public bool UpgradeIsOnSaleForWeaponID(int id)
	{
		if (null != _upgrades)
		{
			UpgradeData upgrade = _upgrades.Find(upgr => upgr.ItemID == id);
			if (null != upgrade)
			{
				return upgrade.IsOnSale();
			}
		}
		
		return false;
	}

    /// <summary>
    /// Sums the five largest WeightDifficult values among player weapons. The array is kept in
    /// ascending order, with -1 marking an empty slot. Slots still at -1 are included in the sum,
    /// so with three weapons of weight 2, 4 and 6 the result is 12 - 2 = 10.
    /// </summary>
    public float CalcMaxSumWeightWeapons()
    {
        float[] maxWeight = { -1.0f, -1.0f, -1.0f, -1.0f, -1.0f };

        float minWeight = -1.0f;

        int insertSteps = maxWeight.Length;

        for (int i = 0; i < Weapons.Count; i++)
        {
            float weight = Weapons[i].WeightDifficult;
            // Array is full: a heavier weight drops the smallest (index 0) and slides into place.
            // For example, [1,2,3,4,5] with 3.5 becomes [2,3,3.5,4,5].
            if (insertSteps <= 0)
            {
                if (weight > minWeight || minWeight == -1)
                {
                    int j = 1;
                    for (; j < maxWeight.Length; j++)
                    {
                        if (weight < maxWeight[j])
                        {
                            maxWeight[j - 1] = weight;
                            break;
                        }
                        maxWeight[j - 1] = maxWeight[j];
                        if (j == maxWeight.Length - 1)
                        {
                            maxWeight[j] = weight;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Fill phase: insertion by swapping, which keeps the array ascending. For example,
                // [3,-1,...] with weight 1 becomes [1,3,-1,...].
                for (int j = 0; j < maxWeight.Length; j++)
                {
                    if (weight < maxWeight[j] || maxWeight[j] == -1)
                    {
                        float tmp = maxWeight[j];
                        maxWeight[j] = weight;
                        weight = tmp;
                    }
                }
                insertSteps--;
            }
            // Index 0 holds the smallest kept weight, which is the bar a new weight must beat.
            minWeight = maxWeight[0];
        }

        float result = 0.0f;
        for (int i = 0; i < maxWeight.Length; i++)
        {
            result += maxWeight[i];
        }

        return result;
    }

    /// <summary>
    /// Sums the two smallest WeightDifficult values among player weapons, kept in descending order
    /// so index 0 is the larger of the two. As in the max version, an unfilled -1 slot still adds
    /// -1.
    /// </summary>
    public float CalcMinSumWeightWeapons()
    {

        float[] minWeight = { -1.0f, -1.0f };

        float minWeightWeapon = -1.0f;

        int insertSteps = minWeight.Length;

        for (int i = 0; i < Weapons.Count; i++)
        {
            float weight = Weapons[i].WeightDifficult;
            if (insertSteps <= 0)
            {
                // A lighter weight drops the larger kept one. For example, [5,2] with 3 becomes
                // [3,2], and [5,2] with 1 becomes [2,1].
                if (weight < minWeightWeapon || minWeightWeapon == -1)
                {
                    int j = 1;
                    for (; j < minWeight.Length; j++)
                    {
                        if (weight > minWeight[j])
                        {
                            minWeight[j - 1] = weight;
                            break;
                        }
                        minWeight[j - 1] = minWeight[j];
                        if (j == minWeight.Length - 1)
                        {
                            minWeight[j] = weight;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Fill phase: weights 2 then 5 give [2,-1] and then [5,2].
                for (int j = 0; j < minWeight.Length; j++)
                {
                    if (weight > minWeight[j] || minWeight[j] == -1)
                    {
                        float tmp = minWeight[j];
                        minWeight[j] = weight;
                        weight = tmp;
                    }
                }
                insertSteps--;
            }
            minWeightWeapon = minWeight[0];
        }

        float result = 0.0f;
        for (int i = 0; i < minWeight.Length; i++)
        {
            result += minWeight[i];
        }

        return result;
    }

    /// <summary>
    /// Builds one WeaponGroup per AIHumanWeaponGroup node. Groups whose id is missing or below 1
    /// are skipped, and so are weapons with such an id or with no "shottingParamsID" attribute
    /// value. A group whose weapons are all skipped is still added, and lookups on it return null.
    /// </summary>
    private void LoadAIHumanWeaponGroups(String doc)
    {
        if (doc == null || doc == String.Empty)
            return;

        XmlDocument configRoot = Utils.LoadXMLConfig(doc);
        if (configRoot == null)
            return;

        XmlNodeList groupList = configRoot.SelectNodes("AIHumanWeaponGroups/AIHumanWeaponGroup");
        if (groupList == null)
            return;

        foreach (XmlNode groupNode in groupList)
        {
            XmlNodeList weaponList = groupNode.SelectNodes("AIHumanWeapon");
            if (weaponList == null)
                continue;

            int groupID = XmlHelper.GetIntAttribute(groupNode, "id", -1);
            if (groupID < 1)
                continue;

            WeaponGroup group = new WeaponGroup();
            group.groupID = groupID;
            group.weaponParams = new List<ShootingInfo>();

            foreach (XmlNode weaponNode in weaponList)
            {
                int weaponID = XmlHelper.GetIntAttribute(weaponNode, "id", -1);
                if (weaponID < 1)
                    continue;

				// The attribute name must match the XML exactly as written here.
				String shootingParamsID = XmlHelper.GetStringAttribute(weaponNode, "shottingParamsID");

                if (shootingParamsID == null || shootingParamsID == String.Empty)
                    continue;

                group.weaponParams.Add(new ShootingInfo(weaponID, shootingParamsID));
            }

            _aiHumanWeaponGroups.Add(group);
        }
    }
}
