using System.Xml;

/// <summary>
/// Radiation bonus of an armor: poisons the target for Duration seconds, dealing Damage.
/// </summary>
public class RadiationInfo : BaseAdditionalInfo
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
