using System.Collections.Generic;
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
		List<Transform> slots = new List<Transform>();
		Transform slot;
		while ((slot = transform.Find("slot" + (slots.Count + 1))) != null)
			slots.Add(slot);
		_slots = slots.ToArray();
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
		SetLastSelectedWeapon();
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
