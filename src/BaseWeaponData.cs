/*
 * Abstract root for all weapon data. Init reads the identity fields (id, name id, type, model and
 * kill message) from a "baseDescription" child node. Subclasses must supply behaviour creation,
 * the damage queries and IsBureau. Upgrade handles the "model" name, and the subclass overrides
 * call it first.
 */
using System.Xml;
using UnityEngine;

public abstract class BaseWeaponData
{
	private int _id;

	private WeaponType _weaponType = WeaponType.RIFLE;

	private string _weaponModel;

	private string _stringId = string.Empty;

	private string _nameId = string.Empty;

	/// <summary>
	/// Stays -1 unless Init finds a "baseDescription" node.
	/// </summary>
	private int _killedMessageId = -1;

	public WeaponType Type => _weaponType;

	public string StringId => _stringId;

	public int Id => _id;

	public string NameId => _nameId;

	public int KilledMessageId => _killedMessageId;

	public string WeaponModel => _weaponModel;

	public virtual void Init(XmlNode node)
	{
		XmlNode xmlNode = node.SelectSingleNode("baseDescription");
		if (xmlNode != null)
		{
			_stringId = XmlHelper.GetStringAttribute(xmlNode, "id");
			// The id must be integer text: int.Parse throws on anything else, so a bad id stops
			// Init before the later fields are read.
			_id = int.Parse(_stringId);
			_nameId = XmlHelper.GetStringAttribute(xmlNode, "nameId");
			// Enum.Parse throws on a name that WeaponType does not define, and it matches
			// case-sensitively with this overload.
			_weaponType = (WeaponType)(int)System.Enum.Parse(typeof(WeaponType), XmlHelper.GetStringAttribute(xmlNode, "type"));
			_weaponModel = XmlHelper.GetStringAttribute(xmlNode, "model");
			_killedMessageId = Singleton.KilledMessagesManager.GetKilledMessageId(XmlHelper.GetStringAttribute(xmlNode, "killMessageId"));
		}
	}

	public abstract BaseWeaponBehaviour InitWeapon(GameObject weaponModel);

	public abstract float GetDamage(float range);

	public abstract float GetDamageForTank();

	public abstract float GetHeadShotCoef();

	public abstract bool IsBureau();

	/// <summary>
	/// Unlike the numeric upgrades in the subclasses, "model" replaces the stored value rather than
	/// adding to it.
	/// </summary>
	public virtual void Upgrade(UpgradePoint.UpgradeableParams param)
	{
		switch (param.Name)
		{
		case "model":
			_weaponModel = param.UpgradeableValue;
			break;
		}
	}
}
