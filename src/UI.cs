/*
 * On Awake, finds the UI camera and UI manager by name under this object and exposes them. Both
 * are null until Awake has run.
 */
using UnityEngine;

public class UI : MonoBehaviour {
    private Camera _uiCamera;
    private UIManager _uiManager;

    public Camera UICamera {
        get { return _uiCamera; }
    }

    public UIManager UIManager {
        get { return _uiManager; }
    }

    #region MonoBehaviour
    private void Awake() {
        _uiCamera = Utils.FindComponent<Camera>(gameObject, "UICamera");
        _uiManager = Utils.FindComponent<UIManager>(gameObject, "UIManager");
    }
    #endregion
}
