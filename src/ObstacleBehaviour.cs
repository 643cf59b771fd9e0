using UnityEngine;

/// <summary>
/// The damage an obstacle deals to a player who runs into it.
/// </summary>
public class ObstacleBehaviour : MonoBehaviour
{
	public float Damage = 10f;
}
