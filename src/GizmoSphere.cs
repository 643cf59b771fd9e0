using UnityEngine;

/// <summary>
/// Marks a bone, such as the player's motion root, with a sphere gizmo in the editor.
/// </summary>
public class GizmoSphere : MonoBehaviour
{
	public float Radius = 0.1f;
	public Color GizmoColor = Color.yellow;

	void OnDrawGizmos()
	{
		Gizmos.color = GizmoColor;
		Gizmos.DrawSphere(transform.position, Radius);
	}
}
