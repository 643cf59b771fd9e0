/*
 * Parses a miscellaneous XML config once, on construction, into lists of shop group, consumable,
 * currency, bundle and weapon slot data. Each entry is built through its Impl class and
 * initialized from its node. The Find methods for those lists search linearly by Id and return the
 * first match or null. The shop item queries instead walk every group of
 * Singleton.ShopData.shopConfig when called, so they reflect that configuration as it stands then,
 * not anything parsed here.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiscellaneousManager
{
    private List<CurrencyData> _currencyDataList;
    private List<ConsumableData> _consumableDataList;
    private List<BundleData> _bundleDataList;
    private List<ShopGroupData> _shopGroupDataList;
    private List<WeaponSlotData> _weaponSlotDataList;

    #region Collapsed regions

    public MiscellaneousManager()
    {
        ParseConfig();
    }

    /// <summary>
    /// Each section element (shopGroups, consumables, currency, bundles, weaponSlots) must exist
    /// under the miscellaneous root because each is used directly. The sections are independent, so
    /// their order does not matter.
    /// </summary>
    private void ParseConfig()
    {
        System.Xml.XmlDocument doc = Utils.LoadXMLConfig("Assets/Configs/XML/Miscellaneous.xml");
        System.Xml.XmlNode rootNode = doc["miscellaneous"];

        //parse shop groups
        {
            System.Xml.XmlNode shopGroupList = rootNode["shopGroups"];
            System.Xml.XmlNodeList shopGroupNodeList = shopGroupList.SelectNodes("shopGroup");

            _shopGroupDataList = new List<ShopGroupData>();
            foreach (System.Xml.XmlNode sgn in shopGroupNodeList)
            {
                ShopGroupData sgd = new ShopGroupDataImpl();
                sgd.Init(sgn);

                _shopGroupDataList.Add(sgd);
            }
        }

        //parse consumables
        {
            System.Xml.XmlNode consumablesNode = rootNode["consumables"];
            System.Xml.XmlNodeList consumableNodeList = consumablesNode.SelectNodes("consumable");

            _consumableDataList = new List<ConsumableData>();
            foreach (System.Xml.XmlNode cn in consumableNodeList)
            {
                ConsumableData cd = new ConsumableDataImpl();
                cd.Init(cn);

                _consumableDataList.Add(cd);
            }
        }

        //parse currency
        {
            System.Xml.XmlNode currencyNode = rootNode["currency"];
            // The currency section's children are also named currency, so this selects the nested
            // elements.
            System.Xml.XmlNodeList currencyNodeList = currencyNode.SelectNodes("currency");

            _currencyDataList = new List<CurrencyData>();
            foreach (System.Xml.XmlNode cn in currencyNodeList)
            {
                CurrencyData cd = new CurrencyDataImpl();
                cd.Init(cn);

                _currencyDataList.Add(cd);
            }
        }

        //parse bundles
        {
            System.Xml.XmlNode bundleListNode = rootNode["bundles"];
            System.Xml.XmlNodeList bundleNodeList = bundleListNode.SelectNodes("bundle");

            _bundleDataList = new List<BundleData>();
            foreach (System.Xml.XmlNode bn in bundleNodeList)
            {
                BundleData bd = new BundleDataImpl();
                bd.Init(bn);

                _bundleDataList.Add(bd);
            }
        }

        //parse weapon slots
        {
            System.Xml.XmlNode weaponSlotListNode = rootNode["weaponSlots"];
            System.Xml.XmlNodeList weaponSlotNodeList = weaponSlotListNode.SelectNodes("weaponSlot");

            _weaponSlotDataList = new List<WeaponSlotData>();
            foreach (System.Xml.XmlNode n in weaponSlotNodeList)
            {
                WeaponSlotData d = new WeaponSlotDataImpl();
                d.Init(n);

                _weaponSlotDataList.Add(d);
            }
        }
    }
    #endregion

    /// <summary>
    /// id must be non-null because Equals is called on it. Matching is ordinal and case-sensitive,
    /// and duplicate Ids resolve to the first entry; the other Find methods follow the same rules.
    /// </summary>
    public CurrencyData FindCurrencyData(string id)
    {
        foreach (CurrencyData cd in _currencyDataList)
        {
            if (id.Equals(cd.Id))
            {
                return cd;
            }
        }

        return null;
    }

    public ConsumableData FindConsumableData(string id)
    {
        foreach (ConsumableData cd in _consumableDataList)
        {
            if (id.Equals(cd.Id))
            {
                return cd;
            }
        }

        return null;
    }

    public BundleData FindBundleData(string id)
    {
        foreach (BundleData bd in _bundleDataList)
        {
            if (id.Equals(bd.Id))
            {
                return bd;
            }
        }

        return null;
    }

    public WeaponSlotData FindWeaponSlotData(string id)
    {
        foreach (WeaponSlotData wsd in _weaponSlotDataList)
        {
            if (id.Equals(wsd.Id))
            {
                return wsd;
            }
        }

        return null;
    }

    public ShopGroupData FindShopGroup(string id)
    {
        foreach (ShopGroupData sgd in _shopGroupDataList)
        {
            if (id.Equals(sgd.Id))
            {
                return sgd;
            }
        }

        return null;
    }

    /// <summary>
    /// Weapon slot and delivery items are matched with the generic as-cast, while consumables are
    /// matched by exact type.
    /// </summary>
    public List<WeaponSlotShopItem> FindWeaponSlotShopItems()
    {
        return FindShopItems<WeaponSlotShopItem>();
    }

    public List<ConsumableShopItem> FindGrenadeShopItems()
    {
        return FindConsumableShopItems(typeof(GrenadeShopItem));
    }

    public List<ConsumableShopItem> FindAirStrikeShopItems()
    {
        return FindConsumableShopItems(typeof(AirStrikeShopItem));
    }

    public List<ConsumableShopItem> FindDamageBoostShopItems()
    {
        return FindConsumableShopItems(typeof(DamageBoostShopItem));
    }

    public List<ConsumableShopItem> FindMedkitShopItems()
    {
        return FindConsumableShopItems(typeof(MedkitShopItem));
    }

    public List<ConsumableShopItem> FindBazookaShopItems()
    {
        return FindConsumableShopItems(typeof(BazookaShopItem));
    }

    public List<ConsumableShopItem> FindReviveShopItems()
    {
        return FindConsumableShopItems(typeof(ReviveShopItem));
    }

    public List<ConsumableShopItem> FindMisteryBoxShopItems() {
        return FindConsumableShopItems(typeof(MisteryBoxShopItem));
    }

    public List<ConsumableShopItem> FindInformantShopItems()
    {
        return FindConsumableShopItems(typeof(InformantShopItem));
    }

    public List<DeliveryShopItem> FindDeliveryShopItems()
    {
        return FindShopItems<DeliveryShopItem>();
    }

    /// <summary>
    /// Collects every consumable whose runtime type is exactly consumableType, across all groups in
    /// order. Subclasses do not match, and an item referenced from two groups appears twice. Groups
    /// without rawItemRefs are skipped.
    /// </summary>
    private List<ConsumableShopItem> FindConsumableShopItems(System.Type consumableType)
    {
        List<ConsumableShopItem> cids = new List<ConsumableShopItem>();

        foreach (ShopConfigGroup g in Singleton.ShopData.shopConfig.groups)
        {
            if (g.rawItemRefs != null)
            {
                ConsumableShopItem cid = null;
                foreach (ShopConfigGroup.Reference r in g.rawItemRefs)
                {
                    cid = r.item as ConsumableShopItem;
                    if (cid != null)
                    {
                        // An exact type comparison, unlike the as-cast in FindShopItems, which
                        // also accepts subclasses of T.
                        if (cid.GetType() == consumableType)
                        {
                            cids.Add(cid);
                        }
                    }
                }
            }
        }

        return cids;
    }

    /// <summary>
    /// Collects every referenced item assignable to T, subclasses included, from all groups in
    /// order. Items referenced from more than one group are kept each time.
    /// </summary>
    private List<T> FindShopItems<T>() where T : InventoryShopItem
    {
        List<T> ids = new List<T>();

        foreach (ShopConfigGroup g in Singleton.ShopData.shopConfig.groups)
        {
            if (g.rawItemRefs != null)
            {
                T id = default(T);
                foreach (ShopConfigGroup.Reference r in g.rawItemRefs)
                {
                    id = r.item as T;
                    if (id != null)
                    {
                        ids.Add(id);
                    }
                }
            }
        }

        return ids;
    }

    /// <summary>
    /// Only ArmorShopItem references are examined. The first one whose gameId equals id.ToString()
    /// decides, so id 12 matches gameId "12", and its visible flag counts only when it is set and
    /// true. No match returns false.
    /// </summary>
    public bool IsVisibleConsumableShopItemById(int id)
    {
        foreach (ShopConfigGroup g in Singleton.ShopData.shopConfig.groups)
        {
            if (g.rawItemRefs != null)
            {
                foreach (ShopConfigGroup.Reference r in g.rawItemRefs)
                {
                    // Non-armor references and armor items with another gameId are passed over,
                    // and the search continues into later groups.
                    ArmorShopItem cid = r.item as ArmorShopItem;
                    if (cid != null)
                    {
                        if (cid.gameId == id.ToString())
                        {
                            return r.visible.HasValue && r.visible.Value;
                        }
                    }
                }
            }
        }
        return false;
    }
}
