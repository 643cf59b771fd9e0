using UnityEngine;

/// <summary>
/// Sits on a child collider and names the object that owns it, so whatever hits a bone finds the
/// character, plane or tank it belongs to.
/// </summary>
public class RootResponder : MonoBehaviour
{
	public GameObject RootObject;
}
