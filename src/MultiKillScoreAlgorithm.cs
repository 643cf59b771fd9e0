using System.Xml;
using UnityEngine;

/// <summary>
/// Raises the score for kills arriving within maxTime of the previous one, growing with the streak.
/// </summary>
public class MultiKillScoreAlgorithm : IScoreAlgorithm
{
	//
	// factorA - базовый фактор
	// factorB - дополнительный фактор
	// maxTime - максимальное время, в течение которого получение следующего эффекта будет
	//		считаться за MultiKill
	// minKills - минимальное количество юнитов, после которого одно уничтожение считается мультиуничтожением
	//
	private float factorA = 1;
	private float factorB = 0;
	private float maxTime = 1;
	private int minKills = 1;
	private float lastTime = 0;
	private int curKills = 0;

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
		maxTime = XmlHelper.GetFloatAttribute(paramNode, "time");
		minKills = XmlHelper.GetIntAttribute(paramNode, "minKills");
	}

	public float Calculate(float baseScore, SourceInfo sourceInfo, CalculatorInfo calcInfo)
	{
		bool exam = true;
		if (curKills > 0)
		{
			// Uses fixed time; two kills in the same fixed step have delta 0 and continue the streak.
			float delta = Time.fixedTime - lastTime;
			if (delta >= 0 && delta < maxTime)
			{
				exam = false;
			}
		}
		lastTime = Time.fixedTime;

		if (exam)
		{
			// First kill or a late one starts a new streak and keeps the base score.
			curKills = 1;
			return baseScore;
		}
		curKills += 1;
		// factorA 1, factorB 0.5 on the third quick kill gives x2.5; minKills is read but not used
		// here.
		return baseScore * (factorA + factorB * curKills);
	}
}
