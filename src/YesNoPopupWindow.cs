/*
 * Sets up a yes/no popup on this object. It creates a PopupWindow with the title, removes its
 * currency and close button, fills the text label and hooks the two buttons, then registers both
 * buttons for controller input.
 */
using System.Collections.Generic;
using UnityEngine;

public class YesNoPopupWindow : MonoBehaviour
{
    private PopupWindow  _mainPopup;
    /// <summary>
    /// Maps controller A to the yes button and controller B to the no button, by object name.
    /// </summary>
    readonly private List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>
        {
            new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, 
                                            "YesButton", "YesButton"),
            new ControllerManager.MappingInfo(ControlledActions.ActionType.B, ControlledActions.ActionState.Down, 
                                            "NoButton", "NoButton"),
        };
    
    public void Init(string title, string text, GUIUtils.ButtonDelegate yesButtonDelegate, 
                                                GUIUtils.ButtonDelegate noButtonDelegate)
    {
        List<StringControlledElement> elements = new List<StringControlledElement>();
        _mainPopup = PopupManager.CreatePopupWindow(title, gameObject, false);
        
        _mainPopup.RemoveCurrency();
        _mainPopup.RemoveCloseButton();
        
        SpriteText label = Utils.FindComponent<SpriteText>(transform, "CustomText");
        label.Text = text;
        
        UIButton yesButton = Utils.FindComponent<UIButton>(transform, "YesButton");
        UIButton noButton  = Utils.FindComponent<UIButton>(transform, "NoButton");

        // The yes button gets two hooks: the caller's delegate and Close.
        GUIUtils.HookButton(yesButton, yesButtonDelegate);
        GUIUtils.HookButton(yesButton, Close, false);
        // Without a no delegate, the No button only closes the popup. A supplied delegate replaces
        // that, so closing the popup is then left to the caller.
        if (noButtonDelegate == null)
        {
            noButtonDelegate = Close; // just close on "No"
        }
        GUIUtils.HookButton(noButton, noButtonDelegate);
        
        elements.Add(new StringControlledElement(yesButton.name, yesButton));
        elements.Add(new StringControlledElement(noButton.name, noButton));
        
        // Wrapping to controlled elements
        List<BaseControlledElement> controlledElements = ControllerManager.ParseListToControlledElements(elements, _mappingInfo);
        // Only a non-null, non-empty result is added to the popup's controlled elements.
        if (controlledElements != null && controlledElements.Count > 0)
        {
            _mainPopup.ControlledElements.AddRange(controlledElements);
        }
    }
    
    public void Close()
    {
        _mainPopup.Close();
    }
}
