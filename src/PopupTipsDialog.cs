/*
 * Fills the tips popup's scroll list with localized tips in four groups, one text element per tip,
 * in alternating white and yellow. Each entry gets a controller-navigation mapping where Up and
 * Down move between neighbours, also across group boundaries. The entries are also collected under
 * a "scrollItems" list mapping. The resulting controlled elements are appended to the main popup's
 * MappingActiveElements.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupTipsDialog : MonoBehaviour
{
	private List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>();
	
	public void Init(PopupWindow mainPopup)
	{
		// The four arrays are shown in this order, and the order within each array is the
		// on-screen order.
		string[] objectives = { Zenmetor.Localization.Strings.GetString("SCORINGTIP1"),
								Zenmetor.Localization.Strings.GetString("SCORINGTIP3"),
								Zenmetor.Localization.Strings.GetString("SCORINGTIP4"),
								Zenmetor.Localization.Strings.GetString("SCORINGTIP5"),
								Zenmetor.Localization.Strings.GetString("SCORINGTIP6"),
								Zenmetor.Localization.Strings.GetString("SCORINGTIP7"),
								Zenmetor.Localization.Strings.GetString("SCORINGTIP9"),
								Zenmetor.Localization.Strings.GetString("SCORINGTIP10"),
								Zenmetor.Localization.Strings.GetString("SCORINGTIP11"),
								Zenmetor.Localization.Strings.GetString("SCORINGTIP12"),
								Zenmetor.Localization.Strings.GetString("SCORINGTIP13"),
								Zenmetor.Localization.Strings.GetString("SCORINGTIP14"),
								Zenmetor.Localization.Strings.GetString("SCORINGTIP15")
							};
		string[] rewards = { Zenmetor.Localization.Strings.GetString("REWARDTIP1"),
								Zenmetor.Localization.Strings.GetString("REWARDTIP2"),
								Zenmetor.Localization.Strings.GetString("REWARDTIP4"),
								Zenmetor.Localization.Strings.GetString("REWARDTIP5"),
								Zenmetor.Localization.Strings.GetString("REWARDTIP6")
							};
		string[] general = {  Zenmetor.Localization.Strings.GetString("GENERALTIP3"),
								Zenmetor.Localization.Strings.GetString("GENERALTIP5"),
								Zenmetor.Localization.Strings.GetString("GENERALTIP6"),
								Zenmetor.Localization.Strings.GetString("GENERALTIP7")
							};
		string[] challenges = { Zenmetor.Localization.Strings.GetString("CHALLENGETIP1"),
								Zenmetor.Localization.Strings.GetString("CHALLENGETIP2")
							};
		UIScrollList list = Utils.FindComponent<UIScrollList>(transform, "ItemsList");
		// The prefab is loaded once and instantiated for each tip.
		var element = Utils.LoadAssetByPath("Assets/Resources/GUI/Prefabs/Popups/Parts/TextElement.prefab");
		var listSubMapping = new List<string>();
		var listElements = new List<StringControlledElement>();
		// i, lastElementKey and colorElement carry across all four loops. Keys stay unique,
		// running from item0 to item23 for the 13+5+4+2 tips, and the colours keep alternating
		// across groups.
		var i = 0;
		string lastElementKey = string.Empty;
		bool colorElement = true;
		foreach (var item in objectives)
		{
			GameObject go = Instantiate(element) as GameObject;
			SpriteText t = go.GetComponent<SpriteText>();
			t.Text = string.Format("-" + item);
			// The first tip is white, the second yellow, the third white, and so on.
			t.SetColor(colorElement ? Color.white : Color.yellow);
			colorElement = !colorElement;
			UIListItemContainer container = go.AddComponent<UIListItemContainer>();
			container.ScanChildren();

			list.AddItem(container);
			list.UpdateCamera();

			// The key both names the controlled element and links it in the navigation mappings.
			var elementKey = string.Format("item{0}", i);
			listElements.Add(new StringControlledElement(elementKey, container));
			listSubMapping.Add(elementKey);
			// This maps the element to itself with no action, so it is registered even before it
			// has neighbours, as the very first tip does.
			_mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.None, ControlledActions.ActionState.Down, elementKey, elementKey));
			// An empty lastElementKey marks the first element, which has no predecessor to link
			// to.
			if (lastElementKey != string.Empty)
			{
				// These links go both ways. For example, Up from item1 goes to item0, and Down
				// from item0 goes to item1.
				_mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.Up, ControlledActions.ActionState.Down, elementKey, lastElementKey));
				_mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.Down, ControlledActions.ActionState.Down, lastElementKey, elementKey));
			}
			i++;
			lastElementKey = elementKey;
		}

		// These are the same steps for reward tips. Because lastElementKey carries over, the first
		// reward links Up to the last objective.
		foreach (var item in rewards)
		{
			GameObject go = Instantiate(element) as GameObject;
			SpriteText t = go.GetComponent<SpriteText>();
			t.Text = string.Format("-" + item);
			t.SetColor(colorElement ? Color.white : Color.yellow);
			colorElement = !colorElement;
			UIListItemContainer container = go.AddComponent<UIListItemContainer>();
			container.ScanChildren();

			list.AddItem(container);
			list.UpdateCamera();

			var elementKey = string.Format("item{0}", i);
			listElements.Add(new StringControlledElement(elementKey, container));
			listSubMapping.Add(elementKey);
			_mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.None, ControlledActions.ActionState.Down, elementKey, elementKey));
			if (lastElementKey != string.Empty)
			{
				_mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.Up, ControlledActions.ActionState.Down, elementKey, lastElementKey));
				_mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.Down, ControlledActions.ActionState.Down, lastElementKey, elementKey));
			}
			i++;
			lastElementKey = elementKey;
		}

		// These are the same steps for general tips, continuing the key numbering and the Up/Down
		// chain from the rewards.
		foreach (var item in general)
		{
			GameObject go = Instantiate(element) as GameObject;
			SpriteText t = go.GetComponent<SpriteText>();
			t.Text = string.Format("-" + item);
			t.SetColor(colorElement ? Color.white : Color.yellow);
			colorElement = !colorElement;
			UIListItemContainer container = go.AddComponent<UIListItemContainer>();
			container.ScanChildren();

			list.AddItem(container);
			list.UpdateCamera();

			var elementKey = string.Format("item{0}", i);
			listElements.Add(new StringControlledElement(elementKey, container));
			listSubMapping.Add(elementKey);
			_mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.None, ControlledActions.ActionState.Down, elementKey, elementKey));
			if (lastElementKey != string.Empty)
			{
				_mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.Up, ControlledActions.ActionState.Down, elementKey, lastElementKey));
				_mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.Down, ControlledActions.ActionState.Down, lastElementKey, elementKey));
			}
			i++;
			lastElementKey = elementKey;
		}

		// These are the same steps for challenge tips. The last challenge ends up with no Down
		// link.
		foreach (var item in challenges)
		{
			GameObject go = Instantiate(element) as GameObject;
			SpriteText t = go.GetComponent<SpriteText>();
			t.Text = string.Format("-" + item);
			t.SetColor(colorElement ? Color.white : Color.yellow);
			colorElement = !colorElement;
			UIListItemContainer container = go.AddComponent<UIListItemContainer>();
			container.ScanChildren();

			list.AddItem(container);
			list.UpdateCamera();

			var elementKey = string.Format("item{0}", i);
			listElements.Add(new StringControlledElement(elementKey, container));
			listSubMapping.Add(elementKey);
			_mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.None, ControlledActions.ActionState.Down, elementKey, elementKey));
			if (lastElementKey != string.Empty)
			{
				_mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.Up, ControlledActions.ActionState.Down, elementKey, lastElementKey));
				_mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.ActionType.Down, ControlledActions.ActionState.Down, lastElementKey, elementKey));
			}
			i++;
			lastElementKey = elementKey;
		}

		// The scroll mapping groups every key under "scrollItems" and is only added when at least
		// one tip exists.
		if (listSubMapping.Count > 0)
		{
			var scroll = new ControllerManager.ListMappingInfo("scrollItems", listSubMapping);
			_mappingInfo.Add(scroll);
		}
		var mappedElements = ControllerManager.ParseListToControlledElements(listElements, _mappingInfo);
		// Elements are added to the popup only when a popup was given and parsing produced at
		// least one element.
		if (mainPopup != null && mappedElements != null && mappedElements.Count > 0)
		{
			mainPopup.MappingActiveElements.AddRange(mappedElements);
		}
	}
}
