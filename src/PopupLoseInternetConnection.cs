/*
 * Shows the lost internet connection popup: Init creates a blank generic popup window, hides it,
 * moves this object to its position and wires the Close and Play buttons, both of which only
 * close. Controller input is mapped so B presses Close and A presses Play, and closing also
 * destroys this object.
 */
using System.Collections.Generic;

using UnityEngine;

public class PopupLoseInternetConnection : MonoBehaviour
{
    private PopupWindow _mainPopup;
    private readonly List<ControllerManager.MappingInfo> _mappingInfo;

    /// <summary>
    /// Built in the constructor because the list is readonly; each entry ties a controller action
    /// in its Down state to a button by the names Init looks up.
    /// </summary>
    public PopupLoseInternetConnection()
        : base()
    {
        _mappingInfo = new List<ControllerManager.MappingInfo>
            {
                new ControllerManager.MappingInfo(
                    ControlledActions.ActionType.B,
                    ControlledActions.ActionState.Down,
                    "CloseButton",
                    "CloseButton"),
                new ControllerManager.MappingInfo(
                    ControlledActions.ActionType.A,
                    ControlledActions.ActionState.Down,
                    "PlayButton",
                    "PlayButton"),
            };
    }

    public PopupWindow Init()
    {
        // Init expects children Offset/CloseButton and Offset/PlayButton; a missing one makes the
        // lookups below fail.
        var offsetTransform = transform.FindChild("Offset");
        _mainPopup = PopupManager.CreatePopupWindow(string.Empty, string.Empty, false);
        _mainPopup.RemoveCurrency();
        _mainPopup.RemoveCloseButton();
        _mainPopup.RemoveOKButton();
        // Scaled to zero so the generic window is not seen, while this object, moved to its
        // position, shows the content.
        _mainPopup.transform.localScale = Vector3.zero;
        transform.position = _mainPopup.transform.position;

        UIButton btnClose = offsetTransform.FindChild("CloseButton").GetComponent<UIButton>();
        GUIUtils.HookButton(btnClose, ClosePopup);
        var actionCloseButton = ControllerManager.GetControlledElementFromObject(btnClose.name, btnClose, _mappingInfo);
        // Elements are added only when the controller lookup returns one; the button still
        // responds to clicks either way.
        if (actionCloseButton != null)
            _mainPopup.ControlledElements.Add(actionCloseButton);

        UIButton btnPlay = offsetTransform.FindChild("PlayButton").GetComponent<UIButton>();
        GUIUtils.HookButton(btnPlay, ClosePopup);
        var actionPlayButton = ControllerManager.GetControlledElementFromObject(btnPlay.name, btnPlay, _mappingInfo);
        if (actionPlayButton != null)
            _mainPopup.ControlledElements.Add(actionPlayButton);

        return _mainPopup;
    }

    /// <summary>
    /// If Init has not run, only this object is destroyed.
    /// </summary>
    private void ClosePopup()
    {
        if (_mainPopup != null)
            _mainPopup.Close();
        Destroy(gameObject);
    }
}
