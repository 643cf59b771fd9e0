using System.Xml;
using UnityEngine;

/// <summary>
/// Raises the score for kills beyond maxDist from the scorer.
/// </summary>
public class MaxDistKillScoreAlgorithm : IScoreAlgorithm
{
	//
	// factorA - базовый фактор
	// factorB - дополнительный фактор
	// maxDist - величина расстояния от бомбы - носителя, после которой уничтожение считается
	//		особенным (более высокий счет)
	//
	private float factorA = 1;
	private float factorB = 0;
	private float maxDist = 100;

	public void Init(XmlNode node)
	{
		if (node == null)
		{
			return;
		}
		XmlNode paramNode = node["param"];
		if (paramNode == null)
		{
			return;
		}
		factorA = XmlHelper.GetFloatAttribute(paramNode, "factorA");
		factorB = XmlHelper.GetFloatAttribute(paramNode, "factorB");
		maxDist = XmlHelper.GetFloatAttribute(paramNode, "maxDist");
	}

	public float Calculate(float baseScore, SourceInfo sourceInfo, CalculatorInfo calcInfo)
	{
		float distance = (sourceInfo.position - calcInfo.position).magnitude;
		if (distance <= maxDist)
		{
			return baseScore;
		}
		// Grows linearly past the threshold: maxDist 100, distance 150, factorA 1, factorB 0.01
		// gives x1.5.
		return baseScore * (factorA + factorB * (distance - maxDist));
	}
}
