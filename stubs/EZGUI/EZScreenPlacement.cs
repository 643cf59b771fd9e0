// Stand-in for the sprite/button UI kit: EZScreenPlacement, which puts its object at a fixed
// place on the screen (screenPos, in pixels from the edges named by relativeTo, z in front of the
// camera) as seen by its render camera.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
	public enum HORIZONTAL_ALIGN { SCREEN_LEFT, SCREEN_CENTER, SCREEN_RIGHT }
	public enum VERTICAL_ALIGN { SCREEN_BOTTOM, SCREEN_CENTER, SCREEN_TOP }

	[System.Serializable]
	public class RelativeTo
	{
		public HORIZONTAL_ALIGN horizontal = HORIZONTAL_ALIGN.SCREEN_LEFT;
		public VERTICAL_ALIGN vertical = VERTICAL_ALIGN.SCREEN_TOP;
	}

	public Camera renderCamera;
	public Vector3 screenPos;
	public RelativeTo relativeTo = new RelativeTo();

	public Camera RenderCamera
	{
		get { return renderCamera; }
		set { SetCamera(value); }
	}

	public void SetCamera(Camera c)
	{
		renderCamera = c;
		PositionOnScreen();
	}

	public void UpdateCamera() { PositionOnScreen(); }

	void Start() { PositionOnScreen(); }

	public void PositionOnScreen()
	{
		if (renderCamera == null) return;
		float x = screenPos.x + Screen.width * (int)relativeTo.horizontal / 2f;
		float y = screenPos.y + Screen.height * (int)relativeTo.vertical / 2f;
		transform.position = renderCamera.ScreenToWorldPoint(new Vector3(x, y, screenPos.z));
	}

	// Places this object, then the placed objects below it (parents first, so children follow).
	public void PositionOnScreenRecursively()
	{
		foreach (EZScreenPlacement p in GetComponentsInChildren<EZScreenPlacement>(true)) p.PositionOnScreen();
	}
}
