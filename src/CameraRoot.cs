using UnityEngine;

/// <summary>
/// The game camera. It follows a binding: it glides over timeInterpolate seconds to the binding's
/// position transform and looks at its target transform (or along the position transform when
/// there is no target), kept out of decorations when the binding bounces off borders. The field
/// of view glides to the phone or tablet value in the same way.
/// </summary>
public class CameraRoot : MonoBehaviour
{
	[System.Serializable]
	public class CameraParameters
	{
		public Transform bindPositionTransform;
		public Transform bindTargetTransform;
		public float timeInterpolate;
		public bool bordersBounce;
		public CameraCollisionModeEnum bordersBounceForced = CameraCollisionModeEnum.BindingBased;
	}

	[System.Serializable]
	public class CameraFovParameters
	{
		public float phoneFOV = 60f;
		public float tabletFOV = 60f;
		public float timeInterpolate;
	}

	public float DefaultFieldOfView = 60f;

	static CameraRoot _instance;

	Camera _camera;
	CameraParameters _binding;
	Vector3 _fromPosition;
	Quaternion _fromRotation;
	float _bindTime;
	float _fromFov;
	float _toFov;
	float _fovTime;
	float _fovDuration;
	float _shakeStrength;
	float _shakeTime;
	float _shakeDuration;

	void Awake()
	{
		_instance = this;
		_camera = GetComponentInChildren<Camera>();
		_toFov = _fromFov = DefaultFieldOfView;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public static bool Exists
	{
		get { return _instance != null; }
	}

	public static Camera UnityCamera
	{
		get { return _instance != null && _instance._camera != null ? _instance._camera : Camera.main; }
	}

	public static float DefaultFOV
	{
		get { return _instance != null ? _instance.DefaultFieldOfView : 60f; }
	}

	public static float Fov
	{
		get { return UnityCamera.fov; }
	}

	public static Ray ScreenCenterRay
	{
		get { return ScreenPointRay(0.5f * UnityCamera.pixelWidth, 0.5f * UnityCamera.pixelHeight); }
	}

	public static Ray ScreenPointRay(float x, float y)
	{
		return UnityCamera.ScreenPointToRay(new Vector3(x, y, 0f));
	}

	public static Vector3 WorldToScreenPoint(Vector3 position)
	{
		return UnityCamera.WorldToScreenPoint(position);
	}

	public static ProceduralSkybox ProceduralSkybox
	{
		get { return FindObjectOfType(typeof(ProceduralSkybox)) as ProceduralSkybox; }
	}

	static PostProcessProgram PostProcess
	{
		get { return UnityCamera.GetComponent<PostProcessProgram>(); }
	}

	public static void EnableCustomSpecialEffect(PostProcessProgram.PostEffectEnum effect)
	{
		PostProcessProgram program = PostProcess;
		if (program != null)
			program.EnableCustomSpecialEffect(effect);
	}

	public static void ClearLowHealthEffect()
	{
		PostProcessProgram program = PostProcess;
		if (program != null)
			program.ClearLowHealthEffect();
	}

	public static void BindCamera(CameraParameters parameters)
	{
		if (_instance == null || parameters == null)
			return;
		Transform t = UnityCamera.transform;
		_instance._binding = parameters;
		_instance._fromPosition = t.position;
		_instance._fromRotation = t.rotation;
		_instance._bindTime = 0f;
	}

	public static void BindCameraFOV(CameraFovParameters parameters)
	{
		if (_instance == null || parameters == null)
			return;
		// Screens closer to square than 3:2 are taken for tablets.
		bool tablet = (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Max(1, Mathf.Min(Screen.width, Screen.height)) < 1.5f;
		_instance._fromFov = UnityCamera.fov;
		_instance._toFov = tablet ? parameters.tabletFOV : parameters.phoneFOV;
		_instance._fovTime = 0f;
		_instance._fovDuration = parameters.timeInterpolate;
	}

	/// <summary>
	/// Shakes the camera by up to strength units, fading out over duration seconds.
	/// </summary>
	public static void Shake(float strength, float duration)
	{
		if (_instance == null || strength < _instance._shakeStrength * (1f - _instance._shakeTime / Mathf.Max(_instance._shakeDuration, 0.001f)))
			return;
		_instance._shakeStrength = strength;
		_instance._shakeDuration = duration;
		_instance._shakeTime = 0f;
	}

	static float Progress(float time, float duration)
	{
		return duration <= 0f ? 1f : Mathf.Clamp01(time / duration);
	}

	void LateUpdate()
	{
		Camera cam = UnityCamera;
		if (cam == null)
			return;
		Transform t = cam.transform;

		_fovTime += Time.deltaTime;
		cam.fov = Mathf.Lerp(_fromFov, _toFov, Progress(_fovTime, _fovDuration));

		if (_binding != null && _binding.bindPositionTransform != null)
		{
			_bindTime += Time.deltaTime;
			float k = Progress(_bindTime, _binding.timeInterpolate);
			Vector3 position = _binding.bindPositionTransform.position;
			Quaternion rotation = _binding.bindTargetTransform != null
				? Quaternion.LookRotation(_binding.bindTargetTransform.position - position)
				: _binding.bindPositionTransform.rotation;
			if (NeedBounce(_binding.bordersBounceForced, _binding.bordersBounce) && _binding.bindTargetTransform != null)
				position = KeepOutOfDecorations(_binding.bindTargetTransform.position, position);
			t.position = Vector3.Lerp(_fromPosition, position, k);
			t.rotation = Quaternion.Slerp(_fromRotation, rotation, k);
		}

		if (_shakeTime < _shakeDuration)
		{
			_shakeTime += Time.deltaTime;
			t.position += Random.insideUnitSphere * _shakeStrength * (1f - Progress(_shakeTime, _shakeDuration));
		}
	}

	/// <summary>
	/// Whether the camera keeps out of decorations under a collision mode: always, never, or, when
	/// binding based, as wanted.
	/// </summary>
	public static bool NeedBounce(CameraCollisionModeEnum mode, bool wanted)
	{
		switch (mode)
		{
			case CameraCollisionModeEnum.Allways:
				return true;
			case CameraCollisionModeEnum.Never:
				return false;
		}
		return wanted;
	}

	// Pulls the camera in front of the first decoration between the target and the camera.
	static Vector3 KeepOutOfDecorations(Vector3 target, Vector3 position)
	{
		Vector3 dir = position - target;
		RaycastHit hit;
		int mask = 1 << LayerMask.NameToLayer("medium_decoration");
		if (Physics.Raycast(target, dir.normalized, out hit, dir.magnitude, mask))
			return hit.point - dir.normalized * 0.1f;
		return position;
	}
}
