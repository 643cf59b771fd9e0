using UnityEngine;

/// <summary>
/// Base of the HUD widgets. An element knows its type, remembers the visibility it was last given
/// (Active, Disabled or Hidden), shows or hides its renderers and colliders, can be hidden for
/// debugging whatever its state, and can swap to a greyed material when disabled.
/// </summary>
public class HUD_Element : MonoBehaviour
{
	[SerializeField]
	protected EHUDElementType _type;

	public Material DisabledMaterial;

	EHUDElementState _state = EHUDElementState.None;
	bool _debugHide;
	bool _enabled = true;
	bool _useDisabledMaterial;
	Renderer[] _renderers;
	Material[] _materials;

	public EHUDElementType Type
	{
		get { return _type; }
	}

	/// <summary>
	/// Asks the HUD controller to apply this element's state again on its next pass.
	/// </summary>
	public bool Dirty { get; set; }

	void Awake()
	{
		Create();
	}

	void Start()
	{
		Init();
	}

	protected virtual void Create()
	{
		_renderers = GetComponentsInChildren<Renderer>(true);
		_materials = new Material[_renderers.Length];
		for (int i = 0; i < _renderers.Length; i++)
			_materials[i] = _renderers[i].sharedMaterial;
	}

	protected virtual void Init()
	{
	}

	public virtual EHUDElementState Visibility
	{
		get { return GetVisibleState(); }
		set
		{
			if (CheckNewVisibleState(value) == false)
				return;
			SetEnable(value != EHUDElementState.Hidden);
			UseDisabledMaterial = value == EHUDElementState.Disabled;
			SaveVisibleState(value);
		}
	}

	protected EHUDElementState GetVisibleState()
	{
		return _state;
	}

	/// <summary>
	/// Only a change of state needs applying.
	/// </summary>
	protected bool CheckNewVisibleState(EHUDElementState state)
	{
		return state != _state;
	}

	protected void SaveVisibleState(EHUDElementState state)
	{
		_state = state;
	}

	protected virtual void SetEnable(bool enable)
	{
		_enabled = enable;
		if (_renderers == null)
			return;
		foreach (Renderer r in _renderers)
			if (r != null)
				r.enabled = enable && !_debugHide;
		foreach (Collider c in GetComponentsInChildren<Collider>(true))
			c.enabled = enable && !_debugHide;
	}

	public void SetDebugHide(bool hide)
	{
		if (_debugHide == hide)
			return;
		_debugHide = hide;
		SetEnable(_enabled);
	}

	public bool UseDisabledMaterial
	{
		get { return _useDisabledMaterial; }
		set
		{
			_useDisabledMaterial = value;
			if (DisabledMaterial == null || _renderers == null)
				return;
			for (int i = 0; i < _renderers.Length; i++)
				if (_renderers[i] != null)
					_renderers[i].sharedMaterial = value ? DisabledMaterial : _materials[i];
		}
	}
}
