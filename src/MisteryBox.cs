/*
 * Reads mystery box definitions from XML, lets time-limited overrides patch them in place, and
 * writes them out as plain text for debugging. MisteryBoxList.Load builds one MisteryBox per box
 * node, and each MisteryBox.Load fills its item ids, text ids, spin settings, chase items and
 * prizes, starting each list afresh. OverrideMisteryBox then matches boxes, items and prizes by
 * their overrideID strings and copies values onto entries already in the list, so it only has
 * effect after Load. Each Dump method appends to one string passed by reference, with the list
 * calling into boxes and boxes into their parts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Zenmetor.RuntimeDataProtection;

public class MisteryBoxSave
{
    public int spinCount = 0;
    public List<Encrypted<string>> item = new List<Encrypted<string>>();
}

public class MisteryBoxSpin
{
    public bool enabled = false;
    public int count = 5;
    public float price = 0.5f;

    /// <summary>
    /// Appends one line; string concatenation formats price with the current culture, so it may
    /// print a comma where Load reads a dot.
    /// </summary>
    public void Dump(ref string buf)
    {
        buf +=
            "\nSpin enabled=" + (enabled ? "True" : "False") +
            " count=" + count +
            " price=" + price;
    }
}

public class MisteryBoxPrize
{
    public float chance = 0f;
    public string overrideID = String.Empty;
    public string item = String.Empty;
    /// <summary>
    /// Starts at 1, so a prize whose XML has no count attribute keeps a count of one.
    /// </summary>
    public Encrypted<int> count = new Encrypted<int>(1);
    

    public void Dump(ref string buf)
    {
        buf +=
            "\n    Item overrideID=" + overrideID +
            " item=" + item +
            " chance=" + chance +
            " count=" + count;
    }
}

/// <summary>
/// One entry of a box's item list: id names a shop item and overrideID is the key
/// OverrideMisteryBox uses to replace that id.
/// </summary>
public class ItemID
{
    public string overrideID = String.Empty;
    public string id = String.Empty;

    public void Dump(ref string buf)
    {
        buf +=
            "\n    overrideID=" + overrideID +
            " id=" + id;
    }
}

public class MisteryBox
{
    /// <summary>
    /// OverrideTextID and OverrideSpin are set to true by Load when the textID or spin node is
    /// present and never cleared there; OverrideMisteryBox copies a box's text ids or spin settings
    /// onto its target only when these are true.
    /// </summary>
    public bool OverrideTextID = false;
    public bool ShowAdditionalText = false;
    public bool OverrideSpin = false;
    
    public string OverrideID = String.Empty;
    public List<ItemID> ItemsId = new List<ItemID>();
    public string WeaponPrizeTextID = String.Empty;
    public string DefaultTextID = String.Empty;
    public string AdditionalTextID = String.Empty;
    public MisteryBoxSpin Spin = new MisteryBoxSpin();
    /// <summary>
    /// Stays at 7 unless an initial node carries a maxTimeScrolling attribute.
    /// </summary>
    public float MaxTimeScrolling = 7f;

    public List<MisteryBoxPrize> ChaseItems = new List<MisteryBoxPrize>();
    public List<MisteryBoxPrize> Prizes = new List<MisteryBoxPrize>();

    /// <summary>
    /// Scans ItemsId in order and stops at the first id the shop finds that has time delivery; ids
    /// the shop cannot find are skipped. The result is true exactly when GetDeliveryItem returns
    /// non-null.
    /// </summary>
    public bool HasTimeDelivery()
    {
        bool hasTimeDelivery = false;
        for (int i = 0; i < ItemsId.Count; ++i)
        {
            var shopItem = Singleton.ShopData.FindShopItemById(ItemsId[i].id);
            if (shopItem != null && shopItem.HasTimeDelivery())
            {
                hasTimeDelivery = true;
                break;
            }
        }
        return hasTimeDelivery;
    }

    /// <summary>
    /// Same scan as HasTimeDelivery, but returns that first matching shop item, or null when none
    /// qualifies, including when ItemsId is empty.
    /// </summary>
    public InventoryShopItem GetDeliveryItem()
    {
        InventoryShopItem item = null;
        for (int i = 0; i < ItemsId.Count; ++i)
        {
            var shopItem = Singleton.ShopData.FindShopItemById(ItemsId[i].id);
            if (shopItem != null && shopItem.HasTimeDelivery())
            {
                item = shopItem;
                break;
            }
        }
        return item;
    }

    /// <summary>
    /// Rebuilds ItemsId, Spin, ChaseItems and Prizes from scratch, while the text ids,
    /// MaxTimeScrolling and the two override flags are only written when their nodes or attributes
    /// exist. A malformed number or boolean makes its Parse call throw, leaving the box filled only
    /// up to that point.
    /// </summary>
    public void Load(XmlNode nodeMisteryBox)
    {
        OverrideID = XmlHelper.GetStringAttribute(nodeMisteryBox, "overrideID");

        ItemsId = new List<ItemID>();

        var itemList = nodeMisteryBox.SelectNodes("items/item");
        foreach (XmlNode nodeItems in itemList)
        {
            // Item nodes without an id attribute are dropped, so the list can be shorter than the
            // XML.
            if (nodeItems.Attributes["id"] != null)
            {
                var item = new ItemID();
                item.id = XmlHelper.GetStringAttribute(nodeItems, "id");
                item.overrideID = XmlHelper.GetStringAttribute(nodeItems, "overrideID");
                ItemsId.Add(item);
            }
        }

        var nodeInitial = nodeMisteryBox.SelectSingleNode("initial");
        if (nodeInitial != null)
        {
            if (nodeInitial.Attributes["maxTimeScrolling"] != null)
            {
                // float.Parse uses the invariant culture, so a value such as "7.5" reads the
                // same whatever the device's decimal separator is.
                MaxTimeScrolling = float.Parse(nodeInitial.Attributes["maxTimeScrolling"].Value, CultureInfo.InvariantCulture);
            }
        }

        var nodeText = nodeMisteryBox.SelectSingleNode("textID");
        if (nodeText != null)
        {
            if (nodeText.Attributes["winWeapon"] != null)
            {
                WeaponPrizeTextID = nodeText.Attributes["winWeapon"].Value;
            }
            if (nodeText.Attributes["default"] != null)
            {
                DefaultTextID = nodeText.Attributes["default"].Value;
            }
            if (nodeText.Attributes["additional"] != null)
            {
                AdditionalTextID = nodeText.Attributes["additional"].Value;
            }
            if (nodeText.Attributes["showAdditional"] != null)
            {
                ShowAdditionalText = bool.Parse(nodeText.Attributes["showAdditional"].Value);
            }
            // Set even when the textID node has no attributes, so such a box still counts as
            // overriding text and will copy its empty text ids onto its target.
            OverrideTextID = true;
        }

        // Reset before reading, so a box without a spin node has enabled false, count 5 and price
        // 0.5.
        Spin = new MisteryBoxSpin();
        var nodeSpin = nodeMisteryBox.SelectSingleNode("spin");
        if (nodeSpin != null)
        {
            if (nodeSpin.Attributes["enabled"] != null)
            {
                Spin.enabled = bool.Parse(nodeSpin.Attributes["enabled"].Value);
            }
            if (nodeSpin.Attributes["count"] != null)
            {
                Spin.count = int.Parse(nodeSpin.Attributes["count"].Value);
            }
            if (nodeSpin.Attributes["price"] != null)
            {
                Spin.price = float.Parse(nodeSpin.Attributes["price"].Value, CultureInfo.InvariantCulture);
            }
            OverrideSpin = true;
        }

        ChaseItems = new List<MisteryBoxPrize>();
        var nodeChaseItems = nodeMisteryBox.SelectNodes("chaseItems/item");
        foreach (XmlNode nodeChaseItem in nodeChaseItems)
        {
            // A chase item is added even with no attributes, keeping chance 0, count 1 and empty
            // strings; the reward attribute is stored in item.
            var prize = new MisteryBoxPrize();
            if (nodeChaseItem.Attributes["overrideID"] != null)
            {
                prize.overrideID = nodeChaseItem.Attributes["overrideID"].Value;
            }
            if (nodeChaseItem.Attributes["chance"] != null)
            {
                prize.chance = float.Parse(nodeChaseItem.Attributes["chance"].Value, CultureInfo.InvariantCulture);
            }
            if (nodeChaseItem.Attributes["reward"] != null)
            {
                prize.item = nodeChaseItem.Attributes["reward"].Value;
            }
            if (nodeChaseItem.Attributes["count"] != null)
            {
                // Assigning the parsed int to the Encrypted<int> field relies on a conversion from
                // int that the type provides.
                prize.count = int.Parse(nodeChaseItem.Attributes["count"].Value);
            }
            ChaseItems.Add(prize);
        }

        // Prizes are read exactly like chase items, only from prizes/prize nodes.
        Prizes = new List<MisteryBoxPrize>();
        var nodePrizes = nodeMisteryBox.SelectNodes("prizes/prize");
        foreach (XmlNode nodePrize in nodePrizes)
        {
            var prize = new MisteryBoxPrize();
            if (nodePrize.Attributes["overrideID"] != null)
            {
                prize.overrideID = nodePrize.Attributes["overrideID"].Value;
            }
            if (nodePrize.Attributes["chance"] != null)
            {
                prize.chance = float.Parse(nodePrize.Attributes["chance"].Value, CultureInfo.InvariantCulture);;
            }
            if (nodePrize.Attributes["reward"] != null)
            {
                prize.item = nodePrize.Attributes["reward"].Value;
            }
            if (nodePrize.Attributes["count"] != null)
            {
                prize.count = int.Parse(nodePrize.Attributes["count"].Value);
            }
            Prizes.Add(prize);
        }
    }

    /// <summary>
    /// Writes a header, then item ids, text ids, spin and both prize lists between start and end
    /// markers, handing each entry to its own Dump.
    /// </summary>
    public void Dump(ref string buf)
    {
        buf += "\nMysteryBox";
        buf += "\nOverrideID=" + OverrideID;
        buf += "\nItems start";
        foreach (var item in ItemsId)
        {
            item.Dump(ref buf);
        }
        buf += "\nItems end";
        buf +=
            "\nWeaponPrizeTextID=" + WeaponPrizeTextID +
            " DefaultTextID=" + DefaultTextID +
            " AdditionalTextID=" + AdditionalTextID +
            " ShowAdditionalText=" + (ShowAdditionalText ? "True" : "False");
        Spin.Dump(ref buf);

        buf += "\nChaseItems start";
        foreach (var prize in ChaseItems)
        {
            prize.Dump(ref buf);
        }
        buf += "\nChaseItems end";

        buf += "\nPrizes start";
        foreach (var prize in Prizes)
        {
            prize.Dump(ref buf);
        }
        buf += "\nPrizes end";
    }
}

public class MisteryBoxList
{
    private List<MisteryBox> mbList = new List<MisteryBox>();

    /// <summary>
    /// Returns the field itself, so callers can change the loaded boxes; after a later Load a
    /// reference taken earlier still points at the old list.
    /// </summary>
    public List<MisteryBox> ListMisteryBox { get { return mbList; } }

    /// <summary>
    /// A null node leaves the current list untouched; otherwise the list is replaced, even by an
    /// empty one when there are no box children.
    /// </summary>
    public void Load(XmlNode node)
    {
        if (node == null)
            return;

        mbList = new List<MisteryBox>();
        var nodeList = node.SelectNodes("box");
        foreach (XmlNode nodeMisteryBox in nodeList)
        {
            MisteryBox MysteryBox = new MisteryBox();
            MysteryBox.Load(nodeMisteryBox);
            mbList.Add(MysteryBox);
        }
    }

    /// <summary>
    /// Walks every override whose InTiming returns true, in list order, so when two active
    /// overrides touch the same entry the later one wins. Each override box targets the first
    /// loaded box with an equal OverrideID, and inside it only entries that already exist are
    /// changed: ids and prizes with no matching overrideID are ignored, so an override cannot add
    /// or remove entries.
    /// </summary>
    public void OverrideMisteryBox(MisteryBoxOverride misteryBoxOverride)
    {
        if (misteryBoxOverride.overrides == null)
            return;
        foreach (var o in misteryBoxOverride.overrides)
        {
            if (o.InTiming())
            {
                foreach (var mb in o.MisteryBoxs)
                {
                    // List.Find returns the first match or null, so an override box whose
                    // OverrideID matches no loaded box changes nothing.
                    var modifiedMB = mbList.Find((mbox) => {
                                return mbox.OverrideID == mb.OverrideID;
                            });
                    if (modifiedMB != null)
                    {
                        foreach (var itm in mb.ItemsId)
                        {
                            var existsItemId = modifiedMB.ItemsId.Find((itemid) => {
                                return itemid.overrideID == itm.overrideID;
                            });
                            if (existsItemId != null)
                            {
                                // Only the shop id is replaced; the item's overrideID stays the
                                // same and remains the key for later overrides.
                                existsItemId.id = itm.id;
                            }
                        }
                        if (mb.OverrideTextID)
                        {
                            modifiedMB.AdditionalTextID = mb.AdditionalTextID;
                            modifiedMB.ShowAdditionalText = mb.ShowAdditionalText;
                            modifiedMB.DefaultTextID = mb.DefaultTextID;
                            modifiedMB.WeaponPrizeTextID = mb.WeaponPrizeTextID;
                        }
                        foreach (var item in mb.ChaseItems)
                        {
                            var modifiedChItem = modifiedMB.ChaseItems.Find((chItem) => {
                                // Keys compare as plain strings, and an entry read without an
                                // overrideID attribute holds String.Empty, so an override chase
                                // item without one matches the first base chase item that also
                                // lacks one.
                                return chItem.overrideID == item.overrideID;
                            });
                            if (modifiedChItem != null)
                            {
                                // Chance, item and count are copied together, so whatever the
                                // override entry holds, including default values such as chance 0
                                // or count 1, replaces the target's values.
                                modifiedChItem.chance = item.chance;
                                modifiedChItem.item = item.item;
                                modifiedChItem.count = item.count;
                            }
                        }
                        foreach (var prize in mb.Prizes)
                        {
                            var modifiedPrize = modifiedMB.Prizes.Find((p) => {
                                return p.overrideID == prize.overrideID;
                            });
                            if (modifiedPrize != null)
                            {
                                modifiedPrize.chance = prize.chance;
                                modifiedPrize.item = prize.item;
                                modifiedPrize.count = prize.count;
                            }
                        }
                        // The three spin values are copied as a set, including any default values
                        // the override box holds, such as count 5 when its spin node had no count.
                        if (mb.OverrideSpin)
                        {
                            modifiedMB.Spin.enabled = mb.Spin.enabled;
                            modifiedMB.Spin.count = mb.Spin.count;;
                            modifiedMB.Spin.price = mb.Spin.price;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Appends a header and then each box's Dump output in list order.
    /// </summary>
    public void Dump(ref string buf)
    {
        buf += "\nDump mystery box info";
        foreach (var mb in mbList)
        {
            mb.Dump(ref buf);
        }
    }
}
