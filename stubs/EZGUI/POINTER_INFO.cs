// Stand-in for the sprite/button UI kit: the pointer record that the kit hands to controls and listeners.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }

	public INPUT_EVENT evt;
	public IUIObject targetObj;
	public Vector3 devicePos;
	public Vector3 origPos;
	// Movement of the pointer since its last event, in pixels, and the camera that it is cast from.
	public Vector3 inputDelta;
	public Camera camera;
	public int actionID;
	// True while the pointer has not moved far enough since PRESS to count as a drag.
	public bool isTap;
}
