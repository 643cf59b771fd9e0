/*
 * Holds one seasonal presentation entry: after the base timing data, Load reads the event id, snow
 * flag, song and armor override from the "info" child, keeping the defaults when that child is
 * absent.
 */
using System;
using System.Xml;

[Serializable]
public class SeasonalContentInfo : BaseTimingInfo
{
    public string eventId = string.Empty;
    public string song = string.Empty;
    public bool snow = false;
    public string armorOverrideID = string.Empty;

    public override void Load(XmlNode lNode)
    {
        base.Load(lNode);

        XmlNode infoNode = lNode.SelectSingleNode("info");
        if (infoNode != null)
        {
            eventId = XmlHelper.GetStringAttribute(infoNode, "eventId");
            snow = XmlHelper.GetBoolAttribute(infoNode, "snow");
            song = XmlHelper.GetStringAttribute(infoNode, "song");
            armorOverrideID = XmlHelper.GetStringAttribute(infoNode, "armorOverrideId");
        }
    }
}
