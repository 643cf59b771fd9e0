/*
 * Holds one damage value, read from the XML "damage" float attribute during Init.
 */
using System.Xml;

public class BaseDamageSubWeaponData
{
    private float _damage;

    public float Damage { get { return _damage;} }

    public virtual void Init(XmlNode node)
    {
        _damage = XmlHelper.GetFloatAttribute(node, "damage");
    }
}
