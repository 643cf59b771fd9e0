/*
 * Tracks a single touch or mouse drag that starts outside any UI control and exposes it through
 * static properties that other code reads each frame. The pointer listener registered in Awake
 * feeds OnInput. OnInput starts tracking on a press with no target, follows later events with the
 * same action ID, and stops on release, tap or move-off. TouchDelta caches its result for the rest
 * of the frame until LateUpdate clears the counter. The component also toggles the HUD camera and
 * colliders through EnableHUD, and shows the pause menu when the application resumes.
 */
using System;
using UnityEngine;

#region TouchController
public class HUDRoot : MonoBehaviour
{
    /// <summary>
    /// Static, so every reader shares the tracked pointer; only one pointer is followed at a time.
    /// </summary>
    private static bool             _isPressed    = false;
    /// <summary>
    /// Latest event of the tracked pointer, refreshed by move, drag and no-change events.
    /// </summary>
    private static POINTER_INFO     _pointerInfo;
    /// <summary>
    /// Device position at the last TouchDelta computation; it starts at the press position.
    /// </summary>
    private static Vector3          _prevPos      = Vector3.zero;
    private static Vector3          _pressPos     = Vector3.zero;
	// It should not return different values during same Update frame
	// THis is why (it "can" be called multiple times per frame):
	private static int              _touchDeltaOneFrameCallCount = 0;
	
	private static HUDRoot			_instance = null;
	
	/// <summary>
	/// True between this component's Awake and OnDestroy.
	/// </summary>
	public static bool Exist {
		get {
			return _instance != null;
		}
	}

	
	private static Vector3          _cachedTouchDelta = Vector3.zero;
    public static Vector3 TouchDelta
    {
        get
        {
            Vector3 touchDelta = Vector3.zero;
            // While the pointer is released or the game is paused, the delta is zero and _prevPos
            // is not advanced, so the first delta after unpausing spans all movement made during
            // the pause.
            if (_isPressed && !GameplayRoot.IsGamePaused)
            {
				if (_touchDeltaOneFrameCallCount == 0) 
				{
					_touchDeltaOneFrameCallCount++;
					
	                // This holds until a computed frame moves _prevPos off the press point.
	                // Example: 8 units of movement gives 2 here, 4 with precise aiming, and 8
	                // otherwise.
	                if (_prevPos == _pressPos)
	                {
	                    // first frame is shifted due to finger initial pressure point offset;
	                    // maybe calling this on LateUpdate might be a good solution, but
                        // dividing should do same job
                        _cachedTouchDelta = (_pointerInfo.devicePos - _prevPos) / 4.0f;
	                }
                    else if (Singleton.UsePreciseAiming())
                    {
                        // In this specific case, we reduce the sensitivity of the touch input
                        _cachedTouchDelta = (_pointerInfo.devicePos - _prevPos)/2.0f;
                    }
                    else
                    {
                        _cachedTouchDelta = _pointerInfo.devicePos - _prevPos;
                    }
                	_prevPos = _pointerInfo.devicePos;
				}
				
				// Later reads in the same frame return the cached value without moving _prevPos.
				touchDelta = _cachedTouchDelta;
            }
            return touchDelta;
        }
    }

    public static Vector3 TouchDistance
    {
        get
        {
            Vector3 touchDistance = Vector3.zero;
            if (_isPressed)
            {
                // Total offset from where the tracked pointer first went down; unlike TouchDelta,
                // it ignores pause.
                touchDistance = _pointerInfo.devicePos - _pointerInfo.origPos;
            }
            return touchDistance;
        }
    }

    public static Vector3 TouchPosition
    {
        // Keeps returning the last tracked position after release.
        get { return _pointerInfo.devicePos; }
    }
	
    private HUD_Common                  _hudCommon;
    private HUD_Controller              _hudController;
    private Camera                      _hudCamera;
    void Awake()
    {
        // Every mouse and touch event reaches OnInput, including ones on UI controls; OnInput
        // filters them.
        Singleton.UI.UIManager.AddMouseTouchPtrListener(new UIManager.PointerInfoDelegate(OnInput));
        //HUD camera
        _hudCamera = Singleton.UI.UICamera;
        _hudCommon = GetComponentInChildren<HUD_Common>();
        _hudController = GetComponentInChildren<HUD_Controller>();

        if (!Application.loadedLevelName.Equals("HUD"))
        {
        }
        GameMessenger.Subscribe(GameMessenger.Messages.OpenPopupWindow, this);
        GameMessenger.Subscribe(GameMessenger.Messages.ClosePopupWindow, this);
		
		_instance = this;
    }
    // Sets the active state of the passed monobehavior.
    // Used because we can't set active a monobehaviour but a gameObject
    private void SetActiveForComponentRecursively(bool isActive, MonoBehaviour component)
    {
        component.enabled = isActive;
        component.gameObject.SetActive(isActive);
    }
    void OnInput( POINTER_INFO ptr )
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.PRESS:
                // Only a press that hits no UI object starts tracking, and a second finger is
                // ignored while one is tracked.
                if (ptr.targetObj == null && !_isPressed)
                {
                    // Setting both press and previous position here lets TouchDelta's first-frame
                    // check see that no delta has been computed yet.
                    _pressPos = ptr.origPos;
                    _isPressed = true;
                    _pointerInfo = ptr;
                    _prevPos = ptr.devicePos;
                }
                break;
            case POINTER_INFO.INPUT_EVENT.NO_CHANGE:
            case POINTER_INFO.INPUT_EVENT.MOVE:
            case POINTER_INFO.INPUT_EVENT.DRAG:
                // Events from other pointers are ignored by matching the action ID recorded at
                // press.
                if (_isPressed && ptr.actionID == _pointerInfo.actionID)
                {
                    _pointerInfo = ptr;
                }
                break;
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
            case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
                // Any of these ends the press, after which TouchDelta and TouchDistance return
                // zero.
                if (_isPressed && ptr.actionID == _pointerInfo.actionID)
                {
                    _isPressed = false;
                }
                break;
        }
    }
    private int GetInternalFingerId(int id)
    {
        // Collapses any positive id to 1, and zero or negative ids to 0.
        return id > 0 ? 1 : 0;
    }
    void EnableHUD(bool enable)
    {
        // Passes the same flag to the controller's SetPause, then toggles the HUD camera and every
        // collider found under this object at call time.
        _hudController.SetPause(enable);

        _hudCamera.enabled = enable;
        Collider[] colliders = GetComponentsInChildren<Collider>();
        foreach (var collider in colliders)
        {
            collider.enabled = enable;
        }
    }

    private void OnOpenPopupWindow()
    {
        EnableHUD(false);
    }
    private void OnClosePopupWindow()
    {
        EnableHUD(true);
    }
    void Update()
    {
    }
    /// <summary>
    /// Runs after all Update calls, so every TouchDelta read within one frame gets the same value;
    /// only an active HUDRoot resets the counter.
    /// </summary>
    void LateUpdate()
    {
        // allow the touch delta to be computed again on the next frame
        _touchDeltaOneFrameCallCount = 0;
    }
    void ProcessKey(KeyCode keyCode, GameInput.Buttons btn)
    {
        // Because of the else-if, a key that goes down and up in the same frame only sends
        // InputButtonDown.
        if(UnityEngine.Input.GetKeyDown(keyCode))
        {
            GameMessenger.Send(GameMessenger.Messages.InputButtonDown, btn);
        }
        else if(UnityEngine.Input.GetKeyUp(keyCode))
        {
            GameMessenger.Send(GameMessenger.Messages.InputButtonUp, btn);
        }
    }

    void OnDestroy()
    {
		_instance = null;
    }
    
    //----------------------------------------
    private void OnApplicationPause(bool pause)
    {
        // Acts only on resume, and only when no popup, loading screen or finished level is
        // present, so the pause menu does not open over another screen.
        if(!pause && !PopupManager.IsPopupActive 
                  && !Loading.Exist
                  && !GameplayRoot.IsLevelFinished)
        {
            //When quitting the game and then hardware back on phone, show pausePopup
            PopupManager.CreatePauseMenuPopup();
        }
    }

}
#endregion
