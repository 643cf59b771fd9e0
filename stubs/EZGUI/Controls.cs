// Stand-in for the sprite/button UI kit: its controls (AutoSpriteControlBase, UIButton, UISlider,
// UIScrollKnob). A control keeps its input and value-changed delegates and calls them when a
// pointer event reaches OnInput; a disabled or hidden control ignores input.
using UnityEngine;

public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	[SerializeField] protected bool m_ctrlEnabled = true;
	protected EZInputDelegate inputDelegate;
	protected EZValueChangedDelegate changeDelegate;

	public virtual bool controlIsEnabled
	{
		get { return m_ctrlEnabled; }
		set { m_ctrlEnabled = value; }
	}

	public void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }
	public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }
	public void SetValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate = del; }
	public void AddValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate += del; }

	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!controlIsEnabled || IsHidden()) return;
		if (inputDelegate != null) inputDelegate(ref ptr);
	}

	protected void FireValueChanged()
	{
		if (changeDelegate != null) changeDelegate(this);
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	[SerializeField] CONTROL_STATE m_state = CONTROL_STATE.NORMAL;

	public CONTROL_STATE controlState { get { return m_state; } }

	public void SetControlState(CONTROL_STATE s)
	{
		m_state = s;
		m_ctrlEnabled = s != CONTROL_STATE.DISABLED;
	}

	public override bool controlIsEnabled
	{
		get { return m_ctrlEnabled; }
		set { SetControlState(value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED); }
	}

	// The state follows the pointer: held from the press until the tap ends it. The input delegates
	// of a tap still see the held state (the kit changes it after them); a tap then reports the
	// value change.
	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (!controlIsEnabled || IsHidden()) return;
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS || ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
			m_state = CONTROL_STATE.ACTIVE;
		base.OnInput(ref ptr);
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
				if (m_state == CONTROL_STATE.ACTIVE) m_state = CONTROL_STATE.NORMAL;
				break;
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) FireValueChanged();
	}
}

// A slider: Value runs from 0 to 1 and its knob, a child object, sits along the slider's width at
// that fraction. Events on the knob reach the slider's input delegate; a drag moves the knob with the
// finger and sets Value.
public class UISlider : AutoSpriteControlBase
{
	[SerializeField] float m_value;
	[SerializeField] UIScrollKnob m_knob;

	public float Value
	{
		get { return m_value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == m_value) return;
			m_value = v;
			PlaceKnob();
			FireValueChanged();
		}
	}

	public UIScrollKnob GetKnob() { return m_knob; }

	// Finds or makes the knob; safe to call again (the engine calls it too).
	public void Start()
	{
		if (m_knob != null) return;
		m_knob = GetComponentInChildren<UIScrollKnob>();
		if (m_knob == null)
		{
			GameObject go = new GameObject(name + " - Knob");
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			m_knob = go.AddComponent<UIScrollKnob>();
		}
		m_knob.slider = this;
		PlaceKnob();
	}

	void PlaceKnob()
	{
		if (m_knob == null) return;
		Vector3 p = m_knob.transform.localPosition;
		m_knob.transform.localPosition = new Vector3((m_value - 0.5f) * width, p.y, p.z);
	}

	// Called by the knob when it has been dragged.
	public void OnKnobMoved()
	{
		if (width > 0f) Value = m_knob.transform.localPosition.x / width + 0.5f;
	}
}

public class UIScrollKnob : UIButton
{
	public UISlider slider;

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (!controlIsEnabled || IsHidden()) return;
		base.OnInput(ref ptr);
		if (slider == null) return;
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
		{
			// The knob follows the finger along the slider, within its ends.
			if (ptr.camera != null)
			{
				Vector3 from = ptr.camera.ScreenToWorldPoint(ptr.devicePos - ptr.inputDelta), to = ptr.camera.ScreenToWorldPoint(ptr.devicePos);
				Vector3 p = transform.localPosition;
				float x = p.x + slider.transform.InverseTransformPoint(to).x - slider.transform.InverseTransformPoint(from).x;
				transform.localPosition = new Vector3(Mathf.Clamp(x, -slider.width / 2f, slider.width / 2f), p.y, p.z);
			}
			slider.OnKnobMoved();
		}
		slider.OnInput(ref ptr);
	}
}
