// Stand-in for the sprite/button UI kit: UIManager, which hands each pointer event to the
// listeners registered for all pointer input and then to the control under the pointer. Nothing is
// drawn: the host puts the finger on a control by its path (SimulateTap, SimulatePress, ...).
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public delegate void PointerInfoDelegate(POINTER_INFO ptr);

	static UIManager s_instance;
	PointerInfoDelegate m_mouseTouchListeners;

	public static UIManager instance
	{
		get
		{
			if (s_instance == null) s_instance = FindObjectOfType(typeof(UIManager)) as UIManager;
			if (s_instance == null) s_instance = new GameObject("UIManager").AddComponent<UIManager>();
			return s_instance;
		}
	}

	public static bool Exists() { return s_instance != null; }

	void Awake()
	{
		if (s_instance == null) s_instance = this;
	}

	void OnDestroy()
	{
		if (s_instance == this) s_instance = null;
	}

	public void AddMouseTouchPtrListener(PointerInfoDelegate del) { m_mouseTouchListeners += del; }

	public void RemoveMouseTouchPtrListener(PointerInfoDelegate del) { m_mouseTouchListeners -= del; }

	// Hands one pointer event to the listeners, then to its target control if it has one.
	public void DispatchInput(ref POINTER_INFO ptr)
	{
		if (m_mouseTouchListeners != null) m_mouseTouchListeners(ptr);
		if (ptr.targetObj != null && (ptr.targetObj as Object) != null) ptr.targetObj.OnInput(ref ptr);
	}

	// Stand-in helpers: the fingers that the host puts down, moves and lifts, as the device's touches give them, each
	// with its own actionID. The kit casts them from its UI camera: a finger touches a control only where a player
	// sees one (see CanTouch); device positions are in screen pixels. A finger put down for a number of frames lifts
	// itself once they have run.
	sealed class Finger
	{
		public POINTER_INFO ptr;
		public int frames;
	}

	[SerializeField] Camera m_uiCamera;
	readonly Dictionary<int, Finger> m_fingers = new Dictionary<int, Finger>();

	// A tap on a control: PRESS, RELEASE, TAP at the same point. A null control taps the screen where no control is.
	// Returns false, sending nothing, when a finger can't touch the control.
	public bool SimulateTap(IUIObject control)
	{
		int finger = SimulatePress(control);
		if (finger < 0) return false;
		SimulateRelease(finger);
		return true;
	}

	// A finger goes down on the control (null: on the screen's centre, where no control is): PRESS. It stays down
	// until released, or for the given number of frames. Returns its actionID, or -1 when it can't touch the control.
	public int SimulatePress(IUIObject control, int frames = -1)
	{
		bool hasControl = control != null && (control as Object) != null;
		if (hasControl && !CanTouch(control)) return -1;
		int id = 0;
		while (m_fingers.ContainsKey(id)) id++;
		Finger f = new Finger { frames = frames };
		f.ptr.actionID = id;
		f.ptr.targetObj = hasControl ? control : null;
		f.ptr.camera = m_uiCamera;
		f.ptr.devicePos = f.ptr.origPos = !hasControl ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f)
			: m_uiCamera != null ? m_uiCamera.WorldToScreenPoint(control.transform.position) : control.transform.position;
		f.ptr.isTap = true;
		m_fingers[id] = f;
		Send(f, POINTER_INFO.INPUT_EVENT.PRESS);
		return id;
	}

	// The finger slides by delta pixels: DRAG. Once it has moved it no longer makes a tap.
	public void SimulateMove(int finger, Vector3 delta)
	{
		Finger f;
		if (!m_fingers.TryGetValue(finger, out f)) return;
		f.ptr.inputDelta = delta;
		f.ptr.devicePos += delta;
		f.ptr.isTap = false;
		Send(f, POINTER_INFO.INPUT_EVENT.DRAG);
	}

	// The finger is lifted: RELEASE, and TAP when it did not move.
	public void SimulateRelease(int finger)
	{
		Finger f;
		if (!m_fingers.TryGetValue(finger, out f)) return;
		m_fingers.Remove(finger);
		f.ptr.inputDelta = Vector3.zero;
		Send(f, POINTER_INFO.INPUT_EVENT.RELEASE);
		if (f.ptr.isTap) Send(f, POINTER_INFO.INPUT_EVENT.TAP);
	}

	void Update()
	{
		foreach (KeyValuePair<int, Finger> f in new List<KeyValuePair<int, Finger>>(m_fingers))
			if (f.Value.frames > 0 && --f.Value.frames == 0) SimulateRelease(f.Key);
	}

	// As the engine does for a script, an exception thrown while the input is handled is logged and play goes on.
	void Send(Finger f, POINTER_INFO.INPUT_EVENT evt)
	{
		f.ptr.evt = evt;
		try { DispatchInput(ref f.ptr); }
		catch (System.Exception e) { Debug.LogException(e); }
	}

	// A finger touches a control that is active, enabled and shown (its sprite drawn, its collider on), whose place
	// is inside the UI camera's view (strictly inside the viewport, as the game checks its back button), and that no
	// opaque sprite nearer the camera covers (a sprite with a collider and no control, as a popup's shadow).
	bool CanTouch(IUIObject control)
	{
		Component c = (Component)control;
		Renderer r = c.GetComponent<Renderer>();
		Collider col = c.GetComponent<Collider>();
		if (!c.gameObject.activeInHierarchy || !((Behaviour)c).enabled || !control.controlIsEnabled || control.IsHidden()
			|| (r != null && !r.enabled) || (col != null && !col.enabled))
			return false;
		if (m_uiCamera == null) return true;
		Vector3 p = m_uiCamera.WorldToViewportPoint(c.transform.position);
		if (p.x <= 0f || p.x >= 1f || p.y <= 0f || p.y >= 1f) return false;
		foreach (Collider cover in FindObjectsOfType(typeof(Collider)))
		{
			Renderer shown = cover.GetComponent<Renderer>();
			if (!cover.enabled || !cover.gameObject.activeInHierarchy || cover.GetComponent<SpriteRoot>() == null
				|| cover.GetComponent<AutoSpriteControlBase>() != null || (shown != null && !shown.enabled))
				continue;
			Vector3 a = m_uiCamera.WorldToViewportPoint(cover.bounds.min), b = m_uiCamera.WorldToViewportPoint(cover.bounds.max);
			if (Mathf.Min(a.x, b.x) < p.x && p.x < Mathf.Max(a.x, b.x) && Mathf.Min(a.y, b.y) < p.y && p.y < Mathf.Max(a.y, b.y)
				&& Mathf.Min(a.z, b.z) < p.z)
				return false;
		}
		return true;
	}

	// Stand-in helper: the control on the object at path ("Root/Child/Button", as GameObject.Find takes it) that a
	// finger can touch; "PATH#N" the N-th of them, where several share the path. Null when there is none.
	public AutoSpriteControlBase FindControl(string path)
	{
		int hash = path.LastIndexOf('#');
		int n = hash < 0 ? 1 : int.Parse(path.Substring(hash + 1));
		if (hash >= 0) path = path.Substring(0, hash);
		string[] parts = path.TrimStart('/').Split('/');
		foreach (GameObject go in EngineLoop.s_Objects)
		{
			AutoSpriteControlBase control = go.activeInHierarchy ? go.GetComponent<AutoSpriteControlBase>() : null;
			if (control == null || !CanTouch(control)) continue;
			Transform t = go.transform;
			int i = parts.Length - 1;
			while (i > 0 && t.parent != null && t.name == parts[i]) { t = t.parent; i--; }
			if (i != 0 || t.name != parts[0] || (path.StartsWith("/") && t.parent != null)) continue;
			if (--n == 0) return control;
		}
		return null;
	}

	// Stand-in helper: taps the control at path (see FindControl). Returns false when there is none that a finger
	// can touch.
	public bool SimulateTap(string path)
	{
		AutoSpriteControlBase control = FindControl(path);
		return control != null && SimulateTap(control);
	}
}
