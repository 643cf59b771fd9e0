// Stand-in for the sprite/button UI kit: its easing curves (EZAnimation), panel transitions
// (EZTransition, UIPanel) and the per-frame driver that advances sprite animations and transitions.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EZAnimation
{
	public enum EASING_TYPE { Linear, ExponentialIn, ExponentialOut, ExponentialInOut }

	// Value at time t of a curve that starts at start, moves by delta and ends at duration.
	public delegate float Interpolator(float time, float start, float delta, float duration);

	public static Interpolator GetInterpolator(EASING_TYPE type)
	{
		switch (type)
		{
			case EASING_TYPE.ExponentialIn: return ExponentialIn;
			case EASING_TYPE.ExponentialOut: return ExponentialOut;
			case EASING_TYPE.ExponentialInOut: return ExponentialInOut;
			default: return Linear;
		}
	}

	static float Linear(float t, float b, float c, float d) { return c * t / d + b; }

	static float ExponentialIn(float t, float b, float c, float d)
	{
		return t <= 0f ? b : c * Mathf.Pow(2f, 10f * (t / d - 1f)) + b;
	}

	static float ExponentialOut(float t, float b, float c, float d)
	{
		return t >= d ? b + c : c * (1f - Mathf.Pow(2f, -10f * t / d)) + b;
	}

	static float ExponentialInOut(float t, float b, float c, float d)
	{
		if (t <= 0f) return b;
		if (t >= d) return b + c;
		t /= d / 2f;
		if (t < 1f) return c / 2f * Mathf.Pow(2f, 10f * (t - 1f)) + b;
		return c / 2f * (2f - Mathf.Pow(2f, -10f * (t - 1f))) + b;
	}
}

public delegate void TransitionCompleteDelegate(EZTransition transition);

// A named transition of a panel: started, it runs for duration seconds of engine frames, then calls
// its end delegates.
public class EZTransition
{
	public string name;
	public float duration = 0.25f;
	float m_elapsed;
	bool m_running;
	TransitionCompleteDelegate m_onEnd;

	public EZTransition(string name) { this.name = name; }

	public void AddTransitionEndDelegate(TransitionCompleteDelegate del) { m_onEnd += del; }

	public void RemoveTransitionEndDelegate(TransitionCompleteDelegate del) { m_onEnd -= del; }

	public void Start()
	{
		m_elapsed = 0f;
		if (m_running) return;
		m_running = true;
		EZTicker.Add(Step);
	}

	bool Step(float dt)
	{
		m_elapsed += dt;
		if (m_elapsed < duration) return true;
		m_running = false;
		if (m_onEnd != null) m_onEnd(this);
		return false;
	}
}

// A panel that is brought in (shown) and dismissed (hidden once its dismiss transition ends).
public class UIPanel : MonoBehaviour
{
	public const string BringInForward = "Bring In Forward";
	public const string DismissForward = "Dismiss Forward";
	readonly EZTransition[] m_transitions = { new EZTransition(BringInForward), new EZTransition(DismissForward) };

	public EZTransition GetTransition(string transName)
	{
		return Array.Find(m_transitions, t => t.name == transName);
	}

	public void BringIn()
	{
		gameObject.SetActive(true);
		GetTransition(BringInForward).Start();
	}

	public void Dismiss()
	{
		EZTransition t = GetTransition(DismissForward);
		t.RemoveTransitionEndDelegate(Deactivate);
		t.AddTransitionEndDelegate(Deactivate);
		t.Start();
	}

	void Deactivate(EZTransition t)
	{
		t.RemoveTransitionEndDelegate(Deactivate);
		if (this != null) gameObject.SetActive(false);
	}
}

// Stand-in helper: one object whose Update advances every running sprite animation, list scroll
// and transition by the frame's time; a step returns false when it is done.
public class EZTicker : MonoBehaviour
{
	static EZTicker s_instance;
	readonly List<Func<float, bool>> m_steps = new List<Func<float, bool>>();

	public static void Add(Func<float, bool> step)
	{
		if (s_instance == null)
		{
			GameObject go = new GameObject("EZTicker");
			DontDestroyOnLoad(go);
			s_instance = go.AddComponent<EZTicker>();
		}
		s_instance.m_steps.Add(step);
	}

	void Update()
	{
		float dt = Time.deltaTime;
		foreach (Func<float, bool> step in m_steps.ToArray())
			if (!step(dt)) m_steps.Remove(step);
	}
}
