/*
 * Multiplies the incoming score by a per-unit factor read from param elements (id, factorA); a
 * unit id with no entry returns 0, zeroing the score for the rest of the multiplicative chain.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Алгоритм начисления очков стоимости юнита
/// </summary>
public class KillScoreAlgorithm : IScoreAlgorithm
{
	private List<KillFactorInfo> factorInfos;

	public void Init(XmlNode node)
	{
		factorInfos = new List<KillFactorInfo>();
		XmlNodeList list = node.SelectNodes("param");
		if (list == null)
		{
			return;
		}
		foreach(XmlNode paramNode in list)
		{
			if (paramNode == null)
			{
				continue;
			}
			KillFactorInfo item = new KillFactorInfo();
			item.id = XmlHelper.GetStringAttribute(paramNode, "id");
			item.factor = XmlHelper.GetFloatAttribute(paramNode, "factorA");
			factorInfos.Add(item);
		}
		
	}

	public float Calculate(float baseScore, SourceInfo sourceInfo, CalculatorInfo calcInfo)
	{
		// With duplicate ids, Find uses the first entry.
		if (!factorInfos.Exists((KillFactorInfo item) => { return item.id == sourceInfo.id; }))
		{
			return 0;
		}

		KillFactorInfo factorInfo = factorInfos.Find((KillFactorInfo item) => { return item.id == sourceInfo.id; });
		return factorInfo.factor * baseScore;
	}
}
