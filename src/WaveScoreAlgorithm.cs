/*
 * Scales score linearly with wave index as baseScore × (factorA + factorB × waveIndex); defaults 1
 * and 0 leave it unchanged without a param element.
 */
using System.Xml;

public class WaveScoreAlgorithm : IScoreAlgorithm
{
	private float factorA = 1;
	private float factorB = 0;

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
	}

	public float Calculate(float baseScore, SourceInfo sourceInfo, CalculatorInfo calcInfo)
	{
		// factorA 1, factorB 0.5 and index 4 turn 10 into 30.
		return baseScore * (factorA + factorB * calcInfo.waveIndex);
	}
}
