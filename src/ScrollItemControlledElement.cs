/*
 * Wraps a UIListItemContainer as a focusable element. Gaining control only scrolls its owning
 * UIScrollList to it; firing, ticking and clearing do nothing. It counts as alive only if a scroll
 * list was found at construction.
 */
using UnityEngine;

public class ScrollItemControlledElement : BaseControlledElement
{
	UIListItemContainer _itemContainer = null;
	UIScrollList _scrollList = null;
	
	public ScrollItemControlledElement(UIListItemContainer itemContainer)
	{
		_itemContainer = itemContainer;
		if (_itemContainer != null)
		{
            _scrollList = _itemContainer.GetScrollList();
		}
        Actions = new System.Collections.Generic.List<ControlledActions>();		
	}
	
	public override Transform CurrentTransform
	{
		get 
		{
			return _itemContainer.transform;
		}
	}
	
	public override bool IsAlive
	{
		get
		{
			return (_scrollList != null);
		}
	}
	
	
	public override bool IsActive
	{
		get
		{
			return true;
		}
	}
	
	public override void SetElementControlAndDoAction()
	{
		
	}
	
	public override void SetElementControl()
	{
		if (_scrollList != null)
		{
			_scrollList.ScrollToItem(_itemContainer,0.0f);
		}
	}
	
	public override void ClearElementControl()
	{
	}
	
	public override void TickElementControl()
	{
	}
	
}
