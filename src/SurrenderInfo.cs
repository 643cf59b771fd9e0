using System.Xml;

/// <summary>
/// Surrender bonus of an armor: the target surrenders, drops a grenade or is confused for Duration
/// seconds.
/// </summary>
public class SurrenderInfo : BaseAdditionalInfo
{
	public float Duration;

	public override void Init(XmlNode node)
	{
		base.Init(node);
		Duration = XmlHelper.GetFloatAttribute(node, "duration");
	}
}
