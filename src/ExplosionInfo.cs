using System.Xml;

/// <summary>
/// Explosive bonus of an armor: a blast at the hit point, with its own radius and damage for
/// soldiers and for tanks.
/// </summary>
public class ExplosionInfo : BaseAdditionalInfo
{
	public float Damage;
	public float Radius;
	public float TankDamage;
	public float TankRadius;
	public float PowerExplosion;

	public override void Init(XmlNode node)
	{
		base.Init(node);
		Damage = XmlHelper.GetFloatAttribute(node, "damage");
		Radius = XmlHelper.GetFloatAttribute(node, "radius");
		TankDamage = XmlHelper.GetFloatAttribute(node, "tankDamage");
		TankRadius = XmlHelper.GetFloatAttribute(node, "tankRadius");
		PowerExplosion = XmlHelper.GetFloatAttribute(node, "powerExplosion");
	}
}
