using System.Xml;

/// <summary>
/// Fire bonus of an armor: sets the target alight, may confuse it and may spread to neighbours.
/// </summary>
public class FireInfo : BaseAdditionalInfo
{
	public float ImmolateDuration;
	public float ImmolateDamage;
	public float ConfuseChance;
	public float ConfuseDuration;
	public float ImmolatePlagueAOE;
	public float ImmolatePlagueChance;
	public float ImmolatePlagueDamage;
	public float ImmolatePlagueDuration;

	public override void Init(XmlNode node)
	{
		base.Init(node);
		ImmolateDuration = XmlHelper.GetFloatAttribute(node, "immolateDuration");
		ImmolateDamage = XmlHelper.GetFloatAttribute(node, "immolateDamage");
		ConfuseChance = XmlHelper.GetFloatAttribute(node, "confuseChance");
		ConfuseDuration = XmlHelper.GetFloatAttribute(node, "confuseDuration");
		ImmolatePlagueAOE = XmlHelper.GetFloatAttribute(node, "immolatePlagueAOE");
		ImmolatePlagueChance = XmlHelper.GetFloatAttribute(node, "immolatePlagueChance");
		ImmolatePlagueDamage = XmlHelper.GetFloatAttribute(node, "immolatePlagueDamage");
		ImmolatePlagueDuration = XmlHelper.GetFloatAttribute(node,
"immolatePlagueDuration");
	}
}
