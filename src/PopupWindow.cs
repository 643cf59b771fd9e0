/*
 * Implements a modal popup. Init finds the shadow, close, OK, currency and text frame children,
 * hooks the buttons and registers them for controller input. On enable, every window is reparented
 * under one shared PopupParent object and placed in depth from the popup manager's near position.
 * When the shared near value is at or inside the UI camera's near plane, the whole parent is
 * pushed back by THICKNESS, and OnDisable pulls it forward again. Close runs only once: it fires
 * the close callbacks, drops the currency widget and destroys the object, and OnDestroy then fires
 * the destroy callbacks.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using AAction = ControlledActions.ActionType;
using AState = ControlledActions.ActionState;
using UnityEngine;

public class PopupWindow : MonoBehaviour {
    #region Constants

    private readonly string PARENT_GAME_OBJECT_NAME = "PopupParent";
    /// <summary>
    /// FAR caps a window's z position, and half of THICKNESS is subtracted from that position;
    /// THICKNESS is also the step by which the shared parent moves.
    /// </summary>
    private static readonly float FAR = 700.0f;
    private static readonly float THICKNESS = 100.0f;

    #endregion
    #region Fields
    private UIButton _okButton;
    private UIButton _closeButton;

    private GUIUtils.ButtonDelegate _onOKDelegate;
    private GUIUtils.ButtonDelegate _onCloseDelegate;
    private GUIUtils.ButtonDelegate _onDestroyDelegate;

    private GameObject _currency;
    private Transform _backgroundTextFrameTransform;
    /// <summary>
    /// Keeps Close from replaying the sound, the close callbacks and the destruction if it is
    /// called again before the object is gone.
    /// </summary>
    private bool _isPopupClosed = false;

    private Transform _parentTransform;
    /// <summary>
    /// This is static, so every popup compares against the same value in OnEnable.
    /// </summary>
    private static float _currentNear = FAR;
    private float _dyPopup = 0f;

    /// <summary>
    /// The OK and close buttons are added in Init, and owning scripts such as the prize and rate-me
    /// popups append their own elements.
    /// </summary>
    public List<BaseControlledElement> ControlledElements = new List<BaseControlledElement>();
    /// <summary>
    /// Action A presses OKButton and action B presses CloseButton.
    /// </summary>
    private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
    {
        new ControllerManager.MappingInfo(AAction.A, AState.Down, "OKButton", "OKButton"),
        new ControllerManager.MappingInfo(AAction.B, AState.Down, "CloseButton", "CloseButton")
    };
    #endregion
    #region Methods

    public void AddOnOKDelegate(GUIUtils.ButtonDelegate deleg) {
        _onOKDelegate += deleg;
    }

    public void RemoveOnOKDelegate(GUIUtils.ButtonDelegate deleg) {
        _onOKDelegate -= deleg;
    }

    /// <summary>
    /// Replaces every OK callback, including the default Close, with an empty one, so OK then only
    /// plays its sound.
    /// </summary>
    public void RemoveOnOKDelegates()
    {
        _onOKDelegate = () => { };
    }

    public void AddOnCloseDelegate(GUIUtils.ButtonDelegate deleg) {
        _onCloseDelegate += deleg;
    }

    public void RemoveOnCloseDelegate(GUIUtils.ButtonDelegate deleg) {
        _onCloseDelegate -= deleg;
    }

    public void AddOnDestroyDelegate(GUIUtils.ButtonDelegate deleg) {
        _onDestroyDelegate += deleg;
    }

    public void RemoveOnDestroyDelegate(GUIUtils.ButtonDelegate deleg) {
        _onDestroyDelegate -= deleg;
    }

    /// <summary>
    /// This replaces rather than adds, so the default Close set by Init is discarded.
    /// </summary>
    public void SetOnOKDelegate(GUIUtils.ButtonDelegate deleg) {
        _onOKDelegate = deleg;
    }

    /// <summary>
    /// Refreshes the widget with the soft and hard balances, and only in missions, where Init found
    /// the currency parent.
    /// </summary>
    public void UpdateCurrency() {
        if(Utils.IsInMission) {
            MulticurrencyWidget currency = Utils.FindComponent<MulticurrencyWidget>(_currency.transform, "Currency");
            currency.SetValues(new float[]{Singleton.PlayerData.SoftCurrency, Singleton.PlayerData.HardCurrency});
        }
    }

    #endregion
    #region MonoBehaviour
    private void Awake() {
        _isPopupClosed = false;

        // All popups share one parent found by name, which is created when it does not exist yet.
        GameObject go = GameObject.Find(PARENT_GAME_OBJECT_NAME);
        if(go == null) {
            go = new GameObject(PARENT_GAME_OBJECT_NAME);
        }
        _parentTransform = go.transform;
    }

    /// <summary>
    /// Destroy callbacks fire first. The currency listener is removed here as well, so a popup
    /// destroyed without Close stops receiving balance updates.
    /// </summary>
    private void OnDestroy() {
        if (_onDestroyDelegate != null) {
            _onDestroyDelegate();
        }
        Singleton.PlayerData.RemoveCurrencyChangedDelegate(UpdateCurrency);
        _onOKDelegate = null;
        _onCloseDelegate = null;
        _onDestroyDelegate = null;
    }

    public void Init() {
        Transform shadow = Utils.FindTransform(transform, "Shadow");
        // For example, a shadow at local y -40 gives a _dyPopup of 40. The shadow is then placed
        // at world x 0, y -40, and the window is raised by 40, which OnEnable also uses as its
        // local y.
        _dyPopup = -shadow.localPosition.y;

        shadow.position = new Vector3(0f, -_dyPopup, shadow.position.z);

        transform.localPosition += _dyPopup * Vector3.up;
        _closeButton = Utils.FindComponent<UIButton>(gameObject, "CloseButton");
        if (_closeButton != null) {
            GUIUtils.HookButton(_closeButton, Close);
            var controlElement = ControllerManager.GetControlledElementFromObject(_closeButton.name, _closeButton, _mappingInfo);
            if (controlElement != null)
                ControlledElements.Add(controlElement);
        }
        _okButton = Utils.FindComponent<UIButton>(gameObject, "OKButton");
        if (_okButton != null) {
            GUIUtils.HookButton(_okButton, OnOK);
            var controlElement = ControllerManager.GetControlledElementFromObject(_okButton.name, _okButton, _mappingInfo);
            if (controlElement != null)
                ControlledElements.Add(controlElement);
        }
        // This is set after the buttons are hooked, so OK closes the window unless a caller
        // changes it later. Any OK callbacks added before Init are overwritten here.
        _onOKDelegate = Close;

        if (Utils.IsInMission) {
            _currency = Utils.FindObject(gameObject, "CurrencyParent");
            // Registered only in missions; RemoveCurrency, which Close calls, and OnDestroy unregister it.
            Singleton.PlayerData.AddCurrencyChangedDelegate(UpdateCurrency);
        }

        // The text frame is shown here, and SetCustomText hides it again for empty text.
        _backgroundTextFrameTransform = Utils.FindTransform(transform, "BackgroundTextFrame");
        if(_backgroundTextFrameTransform != null) {
            _backgroundTextFrameTransform.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Removes elements that are no longer alive from the shared list in place before returning it,
    /// so controller code sees only live elements.
    /// </summary>
    public List<BaseControlledElement> MappingActiveElements {
        get {
            if (ControlledElements != null) {
                ControlledElements.RemoveAll(elm => !elm.IsAlive);
            }
            return ControlledElements;
        }
    }

    private void OnEnable() {
        // _parentTransform comes from Awake, which Unity runs before the first OnEnable.
        transform.parent = _parentTransform;

        // The z is the manager's near position capped at FAR, minus half of THICKNESS. For
        // example, 900 becomes 700 - 50 = 650, and 300 becomes 250.
        float posZ = PopupManager.GetNearPopupWindowPosition();
        transform.localPosition = new Vector3(0.0f, _dyPopup, (posZ > FAR ? FAR : posZ) - THICKNESS / 2);
        
        // Pushes the shared parent back by one THICKNESS. OnDisable reverses this while the
        // parent's z is above 0.
        if(_currentNear <= Singleton.UI.UICamera.near) {
            _parentTransform.position += new Vector3(0.0f, 0.0f, THICKNESS);
        }
    }

    private void OnDisable() {
        if(transform.gameObject.activeInHierarchy) {
            transform.parent = null;
        }

        if(_parentTransform != null) {
            if(_parentTransform.position.z > 0.0f) {
                _parentTransform.position -= new Vector3(0.0f, 0.0f, THICKNESS);
            }
        }
    }
    #endregion

    #region Helpers
    public void SetTitle(string titleText) {
        GameObject title = Utils.FindTransform(transform, "Title").gameObject;
        // A null or empty title hides the title object instead of writing text.
        if (string.IsNullOrEmpty(titleText)) {
            title.gameObject.SetActive(false);
        } else {
            Utils.FindComponent<SpriteText>(title, "TitleText").Text = titleText;
        }
    }

    public void SetTitleColor(Color color)
    {
        GameObject title = Utils.FindTransform(transform, "Title").gameObject;
        Utils.FindComponent<SpriteText>(title, "TitleText").Color = color;
    }

    public void SetCustomText(string text) {
        // Null or empty text hides the background frame, but the text is written either way.
        bool isText = text != null && text.Length > 0;
        if(_backgroundTextFrameTransform != null) {
            _backgroundTextFrameTransform.gameObject.SetActive(isText);
        }

        Utils.FindComponent<SpriteText>(gameObject, "CustomText").Text = text;
    }

    public void RemoveOKButton() {
        if (_okButton != null) {
            // Its controller element is removed first, matched by the button's name as the element
            // index, so pad input cannot target the destroyed button.
            ControlledElements.RemoveAll(elm => elm.Index == _okButton.name);
            Destroy(_okButton.gameObject);
        }
    }

    public void RemoveCloseButton() {
        if (_closeButton != null) {
            ControlledElements.RemoveAll(elm => elm.Index == _closeButton.name);
            Destroy(_closeButton.gameObject);
        }
    }

    public void RemoveCurrency() {
        if(_currency != null) {
            if(Utils.IsInMission) {
                // Unsubscribing happens only in missions, matching Init, which subscribes only
                // there.
                Singleton.PlayerData.RemoveCurrencyChangedDelegate(UpdateCurrency);
            } 
            Destroy(_currency.gameObject);
        }
    }

    public void RemoveBackground() {
        Transform background = Utils.FindTransform(transform, "Background");
        if(background != null) {
            Destroy(background.gameObject);
        }
    }

    public void Close() {
        // Once closed, later calls do nothing; only Awake resets the flag.
        if (!_isPopupClosed) {
            _isPopupClosed = true;

            Singleton.SoundManager.PlaySound(SoundManager.SOUND_CANCEL_BUTTON_CLICK);

            if (_onCloseDelegate != null) {
                _onCloseDelegate();
            }

            // The currency widget is removed before the object, which also ends its balance
            // updates.
            RemoveCurrency();

            if (gameObject != null) {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// OK always plays the proceed sound and then runs the OK callbacks, which are Close unless a
    /// caller changed them.
    /// </summary>
    private void OnOK() {
        // play sound
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);

        // perform delegate
        if (_onOKDelegate != null) {
            _onOKDelegate();
        }
    }

    /// <summary>
    /// Tints the BackgroundIcon child's material black through its _Color property, and does
    /// nothing when that child is missing.
    /// </summary>
    public void DoBlackColorForBacground() {
        Transform background = Utils.FindTransform(transform, "BackgroundIcon");
        if(background != null)
            background.renderer.material.SetColor("_Color", Color.black);
    }
    #endregion
}
