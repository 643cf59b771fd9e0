using UnityEngine;
/// <summary>
/// Описывает бомбу - носитель
/// </summary>
public struct CalculatorInfo
{
	/// <summary>
	/// Позиция бомбы
	/// </summary>
	public Vector3 position;
	/// <summary>
	/// Номер волны
	/// </summary>
	public int waveIndex;

	public void Set(Vector3 paramPosition, int paramWaveIndex)
	{
		position = paramPosition;
		waveIndex = paramWaveIndex;
	}
}
