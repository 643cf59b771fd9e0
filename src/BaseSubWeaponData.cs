/*
 * Reads a sub-weapon's identity from an XML node: the "id" attribute both as text and as an int, a
 * name id, and a WeaponType parsed by member name from "type". Upgrade is an empty overridable
 * hook.
 */
using System;
using System.Xml;

public class BaseSubWeaponData
{
    private int _id;
    private WeaponType _weaponType = WeaponType.RIFLE;
    private string _stringId = String.Empty;
    private string _nameId = String.Empty;

    public WeaponType Type { get{ return _weaponType; } }
    public string StringId { get { return _stringId; } }
    public int Id {get { return _id; }}
    public string NameId { get { return _nameId; } }


    public virtual void Init(XmlNode node)
    {
        _stringId = XmlHelper.GetStringAttribute(node, "id");
        // int.Parse throws on a non-numeric id, and Enum.Parse below throws on an unknown type
        // name.
        _id = int.Parse(_stringId);
        _nameId = XmlHelper.GetStringAttribute(node, "nameId");

        _weaponType = (WeaponType)Enum.Parse(typeof(WeaponType), XmlHelper.GetStringAttribute(node,"type"));
    }

    public virtual void Upgrade(UpgradePoint.UpgradeableParams param)
    {
        
    }
}
