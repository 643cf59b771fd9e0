/*
 * Runs the HUD's directional pain indicators through one static instance. Awake records the
 * instance, builds a pool of three indicators and points screen placements at the UI camera.
 * ShowPainIndicator takes a free indicator and turns it toward the damage source, and Update frees
 * an indicator once its animation stops.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class HUD_Common : MonoBehaviour
{
	private static HUD_Common _instance = null;
	private static HUD_Common Instance
	{
		get { return _instance; }
	}

	private const int PAIN_INDICATOR_COUNT = 3;
	private GameObject[] _painIndicators = new GameObject[PAIN_INDICATOR_COUNT];
	private void Awake()
	{
		_instance = this;

		_painIndicators[0] = Utils.FindObject(gameObject, "painIndicator");
		for (int i = 1; i < _painIndicators.Length; i++)
		{
			// The two clones share the original's parent and start at its local origin.
			_painIndicators[i] = Object.Instantiate(_painIndicators[0]) as GameObject;
			_painIndicators[i].transform.parent = _painIndicators[0].transform.parent;
			_painIndicators[i].transform.localPosition = Vector3.zero;
		}

		// Passing true also collects components on inactive children.
		EZScreenPlacement[] scrPlacements = GetComponentsInChildren<EZScreenPlacement>( true );
		if( scrPlacements != null )
			foreach( EZScreenPlacement pl in scrPlacements )
				pl.renderCamera = Singleton.UI.UICamera;
	}

	private void Start()
	{
		HUD_Controller.HideAllMessages();
		HidePainIndicators();
	}

	private void OnDestroy()
	{
		_instance = null;
	}


	private void Update()
	{
		UpdatePainIndicators();
	}

	private void HidePainIndicators()
	{
		foreach (GameObject indicator in _painIndicators)
		{
			indicator.renderer.enabled = false;
		}
	}

	private void UpdatePainIndicators()
	{
		foreach (GameObject indicator in _painIndicators)
		{
			// A renderer that is switched on marks the indicator as busy, so this is the step that
			// frees it for reuse.
			if (!indicator.animation.isPlaying)
				indicator.renderer.enabled = false;
		}
	}

	public static void ShowPainIndicator(Vector3 position)
	{
		if (!CameraRoot.Exists)
			return;

		foreach (GameObject indicator in Instance._painIndicators)
		{
			// If all three indicators are busy, no indicator is shown.
			if (indicator.renderer.enabled)
				continue;

			indicator.renderer.enabled = true;

			Vector3 screenPosition = CameraRoot.WorldToScreenPoint(position);
			screenPosition.z = 0;
			Vector3 screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0);
			Vector3 v = screenPosition - screenCenter;

			// Vector3.Angle returns only 0 to 180 degrees, so the sign comes from the cross
			// product: a source straight below the centre gives 90 degrees and a negative z, which
			// becomes -90.
			Vector3 crossProduct = Vector3.Cross(Vector3.right, v);
			float directionAngle = Vector3.Angle(Vector3.right, v);
			if (crossProduct.z < 0)
				directionAngle = -directionAngle;

			Vector3 newAngle = Vector3.zero;
			newAngle.z = directionAngle;

			indicator.animation.Play();
			indicator.transform.eulerAngles = newAngle;
			break;
		}
	}

	public static bool Exists()
	{
		return Instance != null;
	}

	
}
