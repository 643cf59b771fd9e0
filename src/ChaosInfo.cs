using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Chaos bonus of an armor: each proc takes one of its child bonuses at random. The children are
/// info elements whose type attribute names their info class, as in the armor's bonus.
/// </summary>
public class ChaosInfo : BaseAdditionalInfo
{
	private List<BaseAdditionalInfo> _infos = new List<BaseAdditionalInfo>();

	public override void Init(XmlNode node)
	{
		base.Init(node);
		foreach (XmlNode infoNode in node.SelectNodes("info"))
		{
			BaseAdditionalInfo info = (BaseAdditionalInfo)Activator.CreateInstance(Type.GetType(XmlHelper.GetStringAttribute(infoNode, "type", "BaseAdditionalInfo")));
			info.Init(infoNode);
			_infos.Add(info);
		}
	}

	public BaseAdditionalInfo GetAdditionalInfo()
	{
		return _infos[UnityEngine.Random.Range(0, _infos.Count)];
	}
}
