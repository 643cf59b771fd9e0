using System.Xml;

/// <summary>
/// Critical strike bonus of an armor: the hit's damage is multiplied by Multiplier.
/// </summary>
public class CriticalStrikeInfo : BaseAdditionalInfo
{
	public float Multiplier;

	public override void Init(XmlNode node)
	{
		base.Init(node);
		Multiplier = XmlHelper.GetFloatAttribute(node, "multiplier");
	}
}
