/*
 * Groups child elements and keeps focus on one of them while acting as a single element itself.
 * Construction picks the starting child. Each tick forwards to that child, then uses this object's
 * own Actions as a navigation table, moving focus when a bound input fires. A move clears the old
 * child, swaps the current element, scrolls any enclosing UIScrollList toward the new child and
 * gives it control.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ListControlledElements : BaseControlledElement
{
    List<BaseControlledElement> _list = null;

    BaseControlledElement _currentActiveElement = null;

    /// <summary>
    /// Found once from the starting child and reused for every later child.
    /// </summary>
    UIScrollList _scrollList = null;

    /// <summary>
    /// Chooses whether a newly focused child also fires its actions, or only takes control.
    /// </summary>
    bool _changeElementAndDoAction;

    public ListControlledElements(List<BaseControlledElement> list)
    {
        InitListControlledElements(list, false, string.Empty);
    }

    public ListControlledElements(List<BaseControlledElement> list, bool changeElementAndDoAction, string startElement)
    {
        InitListControlledElements(list, changeElementAndDoAction, startElement);
    }

    public void InitListControlledElements(List<BaseControlledElement> list, bool changeElementAndDoAction, string startElement)
    {
        _list = list;
        _changeElementAndDoAction = changeElementAndDoAction;
        Actions = new System.Collections.Generic.List<ControlledActions>();

        if (_list != null && _list.Count > 0)
        {
            // An empty startElement skips the named lookup. If the named child is missing, dead or
            // inactive, the first child that is alive and active is used instead.
            if (startElement != string.Empty)
            {
                _currentActiveElement = _list.Find(delegate(BaseControlledElement elm)
                {
                    return (elm.IsAlive && elm.IsActive && elm.Index == startElement);
                });
            }

            if (_currentActiveElement == null)
            {
                _currentActiveElement = _list.Find(delegate(BaseControlledElement elm)
                {
                    return (elm.IsAlive && elm.IsActive);
                });
            }
        }

        // If no child qualifies, focus stays null and SetElementControl, ClearElementControl and
        // TickElementControl do nothing.
        if (_currentActiveElement != null)
        {
            _scrollList = Utils.GetComponentInParent<UIScrollList>(_currentActiveElement.CurrentTransform.gameObject);
        }
    }

    public override Transform CurrentTransform
    {
        get
        {
            if (_currentActiveElement != null)
            {
                return _currentActiveElement.CurrentTransform;
            }

            return null;
        }
    }

    public override bool IsAlive
    {
        get
        {
            // Alive while any child is alive. A null or empty list is not alive.
            return (_list != null && _list.Find(delegate(BaseControlledElement obj) { return obj.IsAlive; }) != null);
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
        if (_currentActiveElement != null)
        {
            if (_scrollList != null)
            {
                float newScrollPos = 0.0f;
                if(_scrollList.orientation == UIScrollList.ORIENTATION.VERTICAL)
                {
                    float currYPos = Mathf.Abs(_currentActiveElement.CurrentTransform.localPosition.y);
                    // Centres the child in the view when possible. Example: with viewableArea.y
                    // 200, ContentExtents 1000 and the child at y -500, 500-100=400 and
                    // 500+100=600<1000, so the position is 400/800 = 0.5. A child at 50 gives 0,
                    // and one at 950 gives 1.
                    if (currYPos - (_scrollList.viewableArea.y/2.0f) <= 0.0f)
                    {
                        newScrollPos = 0.0f; 
                    }
                    else if (currYPos + (_scrollList.viewableArea.y/2.0f) >= _scrollList.ContentExtents)
                    {
                        newScrollPos = 1.0f; 
                    }
                    else
                    {
                        newScrollPos = (currYPos - (_scrollList.viewableArea.y/2.0f))/(_scrollList.ContentExtents - _scrollList.viewableArea.y);
                    }
                }
                else
                {
                    float currXPos = Mathf.Abs(_currentActiveElement.CurrentTransform.localPosition.x);
                    if (currXPos - (_scrollList.viewableArea.x/2.0f) <= 0.0f)
                    {
                        newScrollPos = 0.0f; 
                    }
                    else if (currXPos + (_scrollList.viewableArea.x/2.0f) >= _scrollList.ContentExtents)
                    {
                        newScrollPos = 1.0f; 
                    }
                    else
                    {
                        newScrollPos = (currXPos - (_scrollList.viewableArea.x/2.0f))/(_scrollList.ContentExtents - _scrollList.viewableArea.x);
                    }
                }


                _scrollList.ScrollListTo(newScrollPos);
            }

            // Hands control to the child, either firing its actions or just showing focus,
            // depending on the constructor flag.
            if (_changeElementAndDoAction)
                _currentActiveElement.SetElementControlAndDoAction();
            else
                _currentActiveElement.SetElementControl();
        }
    }

    public override void ClearElementControl()
    {
        if (_currentActiveElement != null)
        {
            _currentActiveElement.ClearElementControl();
        }
    }

    public override void TickElementControl()
    {
        if (_currentActiveElement != null && _currentActiveElement.IsAlive && _currentActiveElement.IsActive)
        {
            _currentActiveElement.TickElementControl();

            for (int i = 0; i < Actions.Count; i++)
            {
                // The first matching binding wins because of the break. If no alive, active child
                // has that GoToIndex, focus stays put.
                if (_currentActiveElement.Index == Actions[i].ParentIndex && Singleton.ControllerManager.GetButtonActionState(Actions[i].Type, Actions[i].State))
                {
                    DoAction(Actions[i].GoToIndex);
                    break;
                }
            }
        }
        else if (_currentActiveElement != null)
        {
            // The current child is dead or inactive. Retrying its own index moves focus only to
            // another alive, active child with the same Index; otherwise nothing changes.
            DoAction(_currentActiveElement.Index);
        }
    }

    void DoAction(string goToIndex)
    {
        if (_list != null && _list.Count > 0)
        {
            BaseControlledElement elementToChangeTo = _list.Find(delegate(BaseControlledElement elm)
              {
                  return (elm.IsAlive && elm.IsActive && elm.Index == goToIndex);
              });

            if (elementToChangeTo != null)
            {
                // Clearing before the swap lets the old child hide its icon. Setting afterwards
                // scrolls to and shows the new one. If the target is the current child, it is
                // cleared and then set again.
                ClearElementControl(); 

                _currentActiveElement = elementToChangeTo;

                SetElementControl();
            }
        }
    }
}
