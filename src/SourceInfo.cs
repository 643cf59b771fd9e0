/*
 * Carries the destroyed unit's id, remaining health and world position from ArcadeScore into each
 * score algorithm.
 */
using UnityEngine;

/// <summary>
/// Описывает юнит 
/// </summary>
public struct SourceInfo
{
	public string id;
	public float hitPoint;
	public Vector3 position;

	public void Set(Vector3 paramPosition, string paramId, float paramHitPoint)
	{
		id = paramId;
		hitPoint = paramHitPoint;
		position = paramPosition;
	}
}
