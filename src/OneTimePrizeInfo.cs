/*
 * Holds one one-time prize entry, loaded from an XML node's base timing data plus its "info"
 * child; currentYear is not read here but is set when SeasonalContentManager selects the entry.
 */
using System;
using System.Xml;

[Serializable]
public class OneTimePrizeInfo : BaseTimingInfo
{
    public string eventId = string.Empty;
    public int anniversary = 0;
    public int currentYear = 0;

    public string occaisionId = string.Empty;
    public int countReward = 1;
    public string currency = string.Empty;

    public string iconId = string.Empty;
    public string prefab = string.Empty;
    public string weaponId = string.Empty;

    public override void Load(XmlNode lNode)
    {
        base.Load(lNode);

        XmlNode infoNode = lNode.SelectSingleNode("info");
        eventId = XmlHelper.GetStringAttribute(infoNode, "eventId");
        // SeasonalContentManager subtracts this from the current calendar year, so it holds a year
        // number.
        anniversary = XmlHelper.GetIntAttribute(infoNode, "anniversary", 0);
        occaisionId = XmlHelper.GetStringAttribute(infoNode, "occaisionId");
        // Load always assigns this field and passes 0 as the fallback, so the initial 1 is
        // overwritten by whatever GetIntAttribute returns.
        countReward = XmlHelper.GetIntAttribute(infoNode, "countReward", 0);
        currency = XmlHelper.GetStringAttribute(infoNode, "currency");

        iconId = XmlHelper.GetStringAttribute(infoNode, "iconId");
        prefab = XmlHelper.GetStringAttribute(infoNode, "prefab");
        weaponId = XmlHelper.GetStringAttribute(infoNode, "weaponId");
    }
}
