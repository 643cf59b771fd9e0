using UnityEngine;

/// <summary>
/// Weapon slots, the children named "slot1", "slot2", ...; the "selection" child marks the chosen
/// slot. Stepping to the next slot wraps around; the last confirmed slot can be marked again.
/// </summary>
public class HUD_WeaponSelector : HUD_Element
{
	Transform[] _slots = new Transform[0];
	Transform _selection;
	int _selected;
	int _lastSelected;

	protected override void Create()
	{
		_type = EHUDElementType.WEAPON_SELECTOR;
		int count = 0;
		while (transform.Find("slot" + (count + 1)) != null)
			count++;
		_slots = new Transform[count];
		for (int i = 0; i < count; i++)
			_slots[i] = transform.Find("slot" + (i + 1));
		_selection = transform.Find("selection");
		base.Create();
	}

	public void SelectNextSlot()
	{
		if (_slots.Length == 0)
			return;
		_selected = (_selected + 1) % _slots.Length;
		MarkSelected();
	}

	public void SetLastSelectedWeapon()
	{
		_selected = _lastSelected;
		MarkSelected();
	}

	public void Show()
	{
		_selected = _lastSelected;
		MarkSelected();
	}

	/// <summary>
	/// Closing the slots confirms the slot chosen.
	/// </summary>
	public void Hide()
	{
		_lastSelected = _selected;
	}

	void MarkSelected()
	{
		if (_selection != null && _selected < _slots.Length)
			_selection.position = _slots[_selected].position;
	}
}
