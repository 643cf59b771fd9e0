using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game input read by the player and the mission: the HUD buttons' messages (InputButtonDown,
/// InputButtonUp, InputButtonOff) and the touch drag that HUDRoot tracks.
/// A press or release is seen for one frame, the frame after its message, so every reader in
/// that frame sees it once whatever their update order.
/// </summary>
public class GameInput
{
	public enum Buttons
	{
		Fire,
		Reload,
		Scope,
		Cover,
		Left,
		Right,
		Leave,
		ThrowGrenade,
		Bazooka,
		StationaryGun,
		WeaponSlot,
		Medkit,
		AirStrike,
		ExtraDamage,
		Pause,
		TapAnywhere
	}

	private static GameInput _instance = new GameInput();

	private Dictionary<Buttons, int> _downFrame = new Dictionary<Buttons, int>();
	private Dictionary<Buttons, int> _upFrame = new Dictionary<Buttons, int>();
	private HashSet<Buttons> _pressed = new HashSet<Buttons>();
	// Lives as long as the engine world the input was given in (as the app's run, it is kept on level loads).
	private GameObject _world;

	private GameInput()
	{
		GameMessenger.Subscribe(GameMessenger.Messages.InputButtonDown, this);
		GameMessenger.Subscribe(GameMessenger.Messages.InputButtonUp, this);
		GameMessenger.Subscribe(GameMessenger.Messages.InputButtonOff, this);
	}

	public static Vector3 TouchDelta
	{
		get { return HUDRoot.TouchDelta; }
	}

	public static Vector3 TouchDistance
	{
		get { return HUDRoot.TouchDistance; }
	}

	public static Vector3 TouchPosition
	{
		get { return HUDRoot.TouchPosition; }
	}

	public static bool GetButtonDown(Buttons button)
	{
		return SeenThisFrame(_instance._downFrame, button);
	}

	public static bool GetButtonUp(Buttons button)
	{
		return SeenThisFrame(_instance._upFrame, button);
	}

	/// <summary>
	/// Held from its press until its release; a tap (pressed and released between two frames) is held
	/// for the frame its press is seen, as a finger holds it for at least that frame.
	/// </summary>
	public static bool GetButtonPressed(Buttons button)
	{
		_instance.Sync();
		return _instance._pressed.Contains(button) || GetButtonDown(button);
	}

	private static bool SeenThisFrame(Dictionary<Buttons, int> frames, Buttons button)
	{
		_instance.Sync();
		int frame;
		return frames.TryGetValue(button, out frame) && frame == Time.frameCount;
	}

	/// <summary>
	/// The input belongs to the engine world it was given in: once that world is gone (a new run of the app
	/// in the same process, whose frame count starts again), the input of the earlier run is forgotten, so
	/// that none of it is seen again when the count comes back to its frames.
	/// </summary>
	private void Sync()
	{
		if (_world == null)
		{
			_downFrame.Clear();
			_upFrame.Clear();
			_pressed.Clear();
			_world = new GameObject("GameInput");
			Object.DontDestroyOnLoad(_world);
		}
	}

	private void OnInputButtonDown(Buttons button)
	{
		Sync();
		_downFrame[button] = Time.frameCount + 1;
		_pressed.Add(button);
	}

	private void OnInputButtonUp(Buttons button)
	{
		Sync();
		_upFrame[button] = Time.frameCount + 1;
		_pressed.Remove(button);
	}

	// The finger slid off the button: it is no longer held, but it was not released on it.
	private void OnInputButtonOff(Buttons button)
	{
		Sync();
		_pressed.Remove(button);
	}
}
