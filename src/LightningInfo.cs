using System.Xml;

/// <summary>
/// Tesla bonus of an armor: stuns the target for Duration seconds, dealing Damage.
/// </summary>
public class LightningInfo : BaseAdditionalInfo
{
	public float Damage;
	public float Duration;

	public override void Init(XmlNode node)
	{
		base.Init(node);
		Damage = XmlHelper.GetFloatAttribute(node, "damage");
		Duration = XmlHelper.GetFloatAttribute(node, "duration");
	}
}
