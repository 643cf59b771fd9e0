using System;
using System.Xml;

/// <summary>
/// An armor's chance per shot to put its special effect on the hit.
/// </summary>
public class ArmorBonusInfo
{
	public float ProbabilityForSpecial;

	public BaseAdditionalInfo additionInfo;

	/// <summary>
	/// The info element's type attribute names the info class (e.g. FireInfo); none gives the
	/// plain info.
	/// </summary>
	public ArmorBonusInfo(XmlNode node)
	{
		ProbabilityForSpecial = XmlHelper.GetFloatAttribute(node, "probability");
		XmlNode infoNode = node["info"];
		if (infoNode != null)
		{
			Type type = Type.GetType(XmlHelper.GetStringAttribute(infoNode, "type", "BaseAdditionalInfo"));
			additionInfo = (BaseAdditionalInfo)Activator.CreateInstance(type);
			additionInfo.Init(infoNode);
		}
	}
}
