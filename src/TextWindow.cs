/*
 * Shows a titled text inside a scrolling popup. Init moves the text into a new list item
 * container, limits its width to the list's viewable width minus one character size, and adds that
 * container as the list's item. When the DeviceUnlock component raises its event, build info with
 * developer details is appended to the text. The list is then rebuilt so scrolling covers the
 * longer text.
 */
using UnityEngine;

public class TextWindow : MonoBehaviour {
	private PopupWindow _mainPopup;
	private UIScrollList _list;
	private SpriteText _spriteText;
	private UIListItemContainer _itemContainer;
	private string _text;
	
	private void Awake() {
		_list = Utils.FindComponent<UIScrollList>(transform, "List");
		_spriteText = Utils.FindComponent<SpriteText>(transform, "Text");

		DeviceUnlock unlock = GetComponent<DeviceUnlock>();
		if(unlock == null) {
			unlock = gameObject.AddComponent<DeviceUnlock>();
		}
		unlock.UnlockedEvent += () => {
			SetSecretText(true);
			RecalcScrollList();
		};
	}
	
	private void SetSecretText(bool devInfo) {
		_spriteText.Text = _text + BuildInfoText.Get(devInfo);
	}
	
	public void Init(string title, string text) {
		_mainPopup = PopupManager.CreatePopupWindow(title, gameObject, false);
		_mainPopup.RemoveCurrency();
		_list.ScrollListTo(0.0f);
		
		GameObject itemContainer = new GameObject("Item");
		itemContainer.transform.parent = transform;
		itemContainer.transform.localPosition = Vector3.zero;
		_itemContainer = itemContainer.AddComponent<UIListItemContainer>();
		_text = text;
		_spriteText.transform.parent = itemContainer.transform;
		_spriteText.transform.localPosition = Vector3.zero;
		_spriteText.maxWidth = _list.viewableArea.x - _spriteText.characterSize;
		_spriteText.Text = _text;
		SetSecretText(false);
		RecalcScrollList();
		
		Utils.SetLayerToRenderers(gameObject, Const.GUILayer);
	}
	
	/// <summary>
	/// Clears the list without destroying its items, rescans the container's children and adds the
	/// container back, so the list picks up the text's new size.
	/// </summary>
	private void RecalcScrollList() {
		_list.ClearList(false);
		_itemContainer.ScanChildren();
		_list.AddItem(_itemContainer);
	}
	
	public string GetText() {
		return _text;
	}
	
	public void SetText(string text) {
		_spriteText.Text = text;
	}
	
	private void OnDestroy() {
		if(_list != null) {
			_list.ClearList(true);
		}
	}
}
