/*
 * Declares only a controller mapping: an X press acts on the object named VideoButton and a Y
 * press on the other named button.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupGetFreeGoldOptions : MonoBehaviour
{
    readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo> {
        new ControllerManager.MappingInfo(ControlledActions.ActionType.X, ControlledActions.ActionState.Down, "VideoButton", "VideoButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.Y, ControlledActions.ActionState.Down, "TapjoyButton", "TapjoyButton"),
    };
}
