using System.Xml;

/// <summary>
/// Frost bonus of an armor: freezes the target for Duration seconds.
/// </summary>
public class FreezeInfo : BaseAdditionalInfo
{
	public float Duration;

	public override void Init(XmlNode node)
	{
		base.Init(node);
		Duration = XmlHelper.GetFloatAttribute(node, "duration");
	}
}
