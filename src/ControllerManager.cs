using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game pad control of the screens. A screen declares mappings: an action (button and state) on
/// the element CurrentIndex leads to the element GoToIndex, or presses it when that is the same
/// element; a list mapping gathers elements into one list that the pad moves through. The pad's
/// buttons are read from the keyboard keys that stand for them.
/// </summary>
public class ControllerManager : MonoBehaviour
{
	public class MappingInfo
	{
		public ControlledActions.ActionType Type;
		public ControlledActions.ActionState State;
		public string CurrentIndex;
		public string GoToIndex;

		public MappingInfo(ControlledActions.ActionType type, ControlledActions.ActionState state, string currentIndex, string goToIndex)
		{
			Type = type;
			State = state;
			CurrentIndex = currentIndex;
			GoToIndex = goToIndex;
		}
	}

	public class ListMappingInfo : MappingInfo
	{
		public List<string> Elements;
		public bool ChangeElementAndDoAction;
		public string StartElement;

		public ListMappingInfo(string index, List<string> elements, bool changeElementAndDoAction = false, string startElement = "")
			: base(ControlledActions.ActionType.None, ControlledActions.ActionState.Off, index, index)
		{
			Elements = elements;
			ChangeElementAndDoAction = changeElementAndDoAction;
			StartElement = startElement;
		}
	}

	private const string BUTTON_ICON_PATH = "Assets/Resources/GUI/Prefabs/Controller/Button{0}.prefab";

	private Dictionary<ControlledActions.ActionType, Transform> _buttonIcons = new Dictionary<ControlledActions.ActionType, Transform>();
	private int _remappedFrame = -1;

	public static BaseControlledElement GetControlledElementFromObject(string index, object obj, List<MappingInfo> mapping)
	{
		List<BaseControlledElement> elements = ParseListToControlledElements(new List<StringControlledElement>() { new StringControlledElement(index, obj) }, mapping);
		return elements.Count > 0 ? elements[0] : null;
	}

	/// <summary>
	/// Makes the controlled elements of the objects, gathers the listed ones into their lists and
	/// gives every element the actions that its mappings declare.
	/// </summary>
	public static List<BaseControlledElement> ParseListToControlledElements(List<StringControlledElement> objects, List<MappingInfo> mapping)
	{
		List<BaseControlledElement> elements = new List<BaseControlledElement>();
		foreach (StringControlledElement obj in objects)
		{
			BaseControlledElement element = CreateElement(obj.CurrentObject);
			if (element == null)
				continue;
			element.Index = obj.Index;
			elements.Add(element);
		}

		Dictionary<string, BaseControlledElement> listOf = new Dictionary<string, BaseControlledElement>();
		foreach (MappingInfo info in mapping)
		{
			ListMappingInfo listInfo = info as ListMappingInfo;
			if (listInfo == null)
				continue;
			List<BaseControlledElement> members = elements.FindAll(e => listInfo.Elements.Contains(e.Index));
			elements.RemoveAll(e => members.Contains(e));
			ListControlledElements list = new ListControlledElements(members, listInfo.ChangeElementAndDoAction, listInfo.StartElement ?? string.Empty);
			list.Index = listInfo.CurrentIndex;
			elements.Add(list);
			foreach (BaseControlledElement member in members)
				listOf[member.Index] = list;
		}

		foreach (MappingInfo info in mapping)
		{
			if (info is ListMappingInfo)
				continue;
			ControlledActions action = new ControlledActions();
			action.Type = info.Type;
			action.State = info.State;
			action.GoToIndex = info.GoToIndex;
			BaseControlledElement list;
			if (listOf.TryGetValue(info.CurrentIndex, out list))
			{
				action.ParentIndex = info.CurrentIndex;
				list.Actions.Add(action);
				continue;
			}
			foreach (BaseControlledElement element in elements)
			{
				if (element.Index == info.CurrentIndex)
					element.Actions.Add(action);
			}
		}
		return elements;
	}

	private static BaseControlledElement CreateElement(object obj)
	{
		if (obj is UISlider)
			return new SliderControlledElement((UISlider)obj);
		if (obj is UIListItemContainer)
			return new ScrollItemControlledElement((UIListItemContainer)obj);
		return obj is UIButton ? new ButtonControlledElement((UIButton)obj) : null;
	}

	/// <summary>
	/// Whether the pad button is in that state now. Nothing is pressed in the frame of a remapping,
	/// so the press that changed the screen does not act again on its new elements.
	/// </summary>
	public bool GetButtonActionState(ControlledActions.ActionType type, ControlledActions.ActionState state)
	{
		KeyCode key = KeyFor(type);
		if (key == KeyCode.None || Time.frameCount == _remappedFrame)
			return state == ControlledActions.ActionState.Off;
		switch (state)
		{
			case ControlledActions.ActionState.Down:
				return Input.GetKeyDown(key);
			case ControlledActions.ActionState.Up:
				return Input.GetKeyUp(key);
			case ControlledActions.ActionState.Press:
				return Input.GetKey(key);
			default:
				return !Input.GetKey(key);
		}
	}

	/// <summary>
	/// The hint icon of the pad button, made once and kept hidden until shown.
	/// </summary>
	public Transform GetButtonTransform(ControlledActions.ActionType type)
	{
		Transform icon;
		if (!_buttonIcons.TryGetValue(type, out icon) || icon == null)
		{
			GameObject go = Utils.LoadAndInstantiateAssetByPath(string.Format(BUTTON_ICON_PATH, type));
			icon = go == null ? null : go.transform;
			if (icon != null)
				go.SetActive(false);
			_buttonIcons[type] = icon;
		}
		return icon;
	}

	public void ForcedRemapping()
	{
		_remappedFrame = Time.frameCount;
	}

	private static KeyCode KeyFor(ControlledActions.ActionType type)
	{
		switch (type)
		{
			case ControlledActions.ActionType.A:
				return KeyCode.Return;
			case ControlledActions.ActionType.B:
				return KeyCode.Escape;
			case ControlledActions.ActionType.X:
				return KeyCode.X;
			case ControlledActions.ActionType.Y:
				return KeyCode.Y;
			case ControlledActions.ActionType.Pause:
				return KeyCode.P;
			case ControlledActions.ActionType.Up:
				return KeyCode.UpArrow;
			case ControlledActions.ActionType.Down:
				return KeyCode.DownArrow;
			case ControlledActions.ActionType.Left:
				return KeyCode.LeftArrow;
			case ControlledActions.ActionType.Right:
				return KeyCode.RightArrow;
			case ControlledActions.ActionType.LeftShoulder:
				return KeyCode.Q;
			case ControlledActions.ActionType.RightShoulder:
				return KeyCode.E;
			default:
				return KeyCode.None;
		}
	}
}
