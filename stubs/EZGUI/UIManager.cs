// Stand-in for the sprite/button UI kit: UIManager, which hands each pointer event to the
// listeners registered for all pointer input and then to the control under the pointer. Nothing is
// drawn or ray-cast here: the host feeds the presses with SimulateTap.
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

	// Stand-in helper: a tap on a control, as a finger gives it: PRESS, RELEASE, TAP at the same
	// point. A null control taps the screen where no control is. Returns false, sending nothing,
	// when the control is inactive, disabled or hidden.
	public bool SimulateTap(IUIObject control)
	{
		bool hasControl = control != null && (control as Object) != null;
		if (hasControl && (!control.gameObject.activeInHierarchy || !control.controlIsEnabled || control.IsHidden()))
			return false;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.targetObj = hasControl ? control : null;
		ptr.devicePos = ptr.origPos = hasControl ? control.transform.position : Vector3.zero;
		ptr.isTap = true;
		foreach (POINTER_INFO.INPUT_EVENT evt in new[] { POINTER_INFO.INPUT_EVENT.PRESS, POINTER_INFO.INPUT_EVENT.RELEASE, POINTER_INFO.INPUT_EVENT.TAP })
		{
			ptr.evt = evt;
			DispatchInput(ref ptr);
		}
		return true;
	}

	// Stand-in helper: taps the control on the object at path ("Root/Child/Button", as
	// GameObject.Find takes it); "PATH#N" taps the N-th active control at that path, where several
	// share it. Returns false when there is no such active control.
	public bool SimulateTap(string path)
	{
		int hash = path.LastIndexOf('#');
		int n = hash < 0 ? 1 : int.Parse(path.Substring(hash + 1));
		if (hash >= 0) path = path.Substring(0, hash);
		string[] parts = path.TrimStart('/').Split('/');
		foreach (GameObject go in EngineLoop.s_Objects)
		{
			AutoSpriteControlBase control = go.activeInHierarchy ? go.GetComponent<AutoSpriteControlBase>() : null;
			if (control == null) continue;
			Transform t = go.transform;
			int i = parts.Length - 1;
			while (i > 0 && t.parent != null && t.name == parts[i]) { t = t.parent; i--; }
			if (i != 0 || t.name != parts[0] || (path.StartsWith("/") && t.parent != null)) continue;
			if (--n == 0) return SimulateTap(control);
		}
		return false;
	}
}
