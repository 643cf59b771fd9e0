using System.Xml;
using UnityEngine;

/// <summary>
/// Raises the score for kills nearer than minDist to the scorer.
/// </summary>
public class MinDistKillScoreAlgorithm : IScoreAlgorithm
{
	//
	// factorA - базовый фактор
	// factorB - дополнительный фактор
	// minDist - величина расстояния от бомбы - носителя, до которой уничтожение считается
	//		особенным (более высокий счет)
	//
	private float factorA = 1;
	private float factorB = 0;
	private float minDist = 1;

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
		minDist = XmlHelper.GetFloatAttribute(paramNode, "minDist");
	}

	public float Calculate(float baseScore, SourceInfo sourceInfo, CalculatorInfo calcInfo)
	{
		float distance = (sourceInfo.position - calcInfo.position).magnitude;
		if (distance >= minDist)
		{
			return baseScore;
		}
		// Grows as the kill gets closer: minDist 10, distance 4, factorA 1, factorB 0.1 gives
		// x1.6.
		return baseScore * (factorA + factorB * (minDist - distance));
	}
}
