/*
 * Describes one controller binding: the input to test (Type), the state of that input that counts
 * (State), and for list navigation, where the binding applies and where focus goes.
 */
using System;

public class ControlledActions
{
    public ActionType Type = ActionType.None;

    public ActionState State = ActionState.Off;

    public string GoToIndex = null;

    /// <summary>
    /// ListControlledElements fires this binding only while its focused child's Index equals this
    /// value. Focus then moves to the child whose Index equals GoToIndex.
    /// </summary>
    public string ParentIndex = null;

    public enum ActionState
    {
        Off,
        Press,
        Down,
        Up
    }

    public enum ActionType
    {
        None,

		// Face Buttons
        X,
        Y,
        A,
        B,
        
		// Shoulder Buttons
		LeftShoulder,
		RightShoulder,
		
		// Pause Buttons
		Pause,

		// DPad Buttons
        Up,
        Down,
        Left,
        Right,
		DPadX,
		DPadY,

		// Triggers
		LeftTrigger,
		RightTrigger,
        
		// Left Stick Axis
		LeftStickX,
		LeftStickY,
		
		// Right Stick Axis
		RightStickX,
		RightStickY
    }

    /// <summary>
    /// Swaps the four directions and the two shoulders with their opposites, for example Left gives
    /// Right. Any other type gives None.
    /// </summary>
    public static ActionType GetInverseDirectionType(ActionType nType)
    {
        ActionType result = ActionType.None;
        switch (nType)
        {
            case ActionType.Down:
                result = ActionType.Up;
                break;
            case ActionType.Up:
                result = ActionType.Down;
                break;
            case ActionType.Left:
                result = ActionType.Right;
                break;
            case ActionType.Right:
                result = ActionType.Left;
                break;
			case ActionType.LeftShoulder:
				result = ActionType.RightShoulder;
				break;
			case ActionType.RightShoulder:
				result = ActionType.LeftShoulder;
				break;
        }

        return result;
    }
}
