// Stand-in for the sprite/button UI kit: the scroll list (UIScrollList) and its item container
// (UIListItemContainer). The list keeps its items in order, lays them out along its axis inside the
// viewable area, scrolls by a 0..1 position (at once or over time) and, when clipping, switches off
// the renderer of an item that is wholly outside the viewable area.
using System.Collections.Generic;
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	UIScrollList m_list;
	SpriteRoot[] m_sprites = new SpriteRoot[0];
	SpriteText[] m_texts = new SpriteText[0];

	public int Index { get; set; }

	public void SetList(UIScrollList list) { m_list = list; }

	public UIScrollList GetScrollList() { return m_list; }

	// Collects the sprites and texts below the item; they give the item its size.
	public void ScanChildren()
	{
		m_sprites = GetComponentsInChildren<SpriteRoot>(true);
		m_texts = GetComponentsInChildren<SpriteText>(true);
	}

	public Vector2 Size
	{
		get
		{
			bool any = false;
			Vector2 min = Vector2.zero, max = Vector2.zero;
			foreach (SpriteRoot s in m_sprites)
			{
				if (s == null) continue;
				Vector3 c = transform.InverseTransformPoint(s.transform.position);
				Grow(ref any, ref min, ref max, new Vector2(c.x - s.width / 2f, c.y - s.height / 2f), new Vector2(c.x + s.width / 2f, c.y + s.height / 2f));
			}
			foreach (SpriteText t in m_texts)
			{
				if (t == null) continue;
				Vector3 a = transform.InverseTransformPoint(t.UnclippedTopLeft), b = transform.InverseTransformPoint(t.UnclippedBottomRight);
				Grow(ref any, ref min, ref max, new Vector2(a.x, b.y), new Vector2(b.x, a.y));
			}
			return max - min;
		}
	}

	static void Grow(ref bool any, ref Vector2 min, ref Vector2 max, Vector2 lo, Vector2 hi)
	{
		min = any ? new Vector2(Mathf.Min(min.x, lo.x), Mathf.Min(min.y, lo.y)) : lo;
		max = any ? new Vector2(Mathf.Max(max.x, hi.x), Mathf.Max(max.y, hi.y)) : hi;
		any = true;
	}
}

public class UIScrollList : MonoBehaviour
{
	public enum ORIENTATION { HORIZONTAL, VERTICAL }
	public enum ALIGNMENT { LEFT, CENTER, RIGHT }

	public ORIENTATION orientation = ORIENTATION.HORIZONTAL;
	public ALIGNMENT alignment = ALIGNMENT.CENTER;
	public Vector2 viewableArea;
	public float itemSpacing;
	public float extraEndSpacing;
	public bool spacingAtEnds = true;
	public bool activateWhenAdding = true;
	public bool clipContents = true;
	public float scrollDecelCoef = 0.04f;
	public UISlider slider;
	readonly List<IUIListObject> m_items = new List<IUIListObject>();
	float m_scrollPos;
	int m_tween;

	public static UIScrollList Create(string name, Vector3 pos)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		return go.AddComponent<UIScrollList>();
	}

	public int Count { get { return m_items.Count; } }

	public IUIListObject GetItem(int index)
	{
		return index >= 0 && index < m_items.Count ? m_items[index] : null;
	}

	public void AddItem(IUIListObject item)
	{
		if (item == null) return;
		item.transform.parent = transform;
		if (activateWhenAdding) item.gameObject.SetActive(true);
		item.SetList(this);
		m_items.Add(item);
		RepositionItems();
	}

	public void RemoveItem(IUIListObject item, bool destroy)
	{
		if (!m_items.Remove(item)) return;
		item.SetList(null);
		if (destroy) Destroy(item.gameObject);
		else item.transform.parent = null;
		RepositionItems();
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in m_items.ToArray()) RemoveItem(item, destroy);
	}

	float ViewLength { get { return orientation == ORIENTATION.VERTICAL ? viewableArea.y : viewableArea.x; } }

	float ItemLength(IUIListObject item)
	{
		return orientation == ORIENTATION.VERTICAL ? item.Size.y : item.Size.x;
	}

	// Length of all items with their spacing, along the list's axis.
	public float ContentExtents
	{
		get
		{
			float len = 0f;
			foreach (IUIListObject item in m_items) len += ItemLength(item) + itemSpacing;
			if (m_items.Count > 0 && !spacingAtEnds) len -= itemSpacing;
			if (m_items.Count > 0 && spacingAtEnds) len += itemSpacing;
			return len + extraEndSpacing;
		}
	}

	public float UnviewableArea { get { return Mathf.Max(0f, ContentExtents - ViewLength); } }

	public float ScrollPosition
	{
		get { return m_scrollPos; }
		set
		{
			m_tween++;
			SetScroll(value);
		}
	}

	void SetScroll(float pos)
	{
		m_scrollPos = Mathf.Clamp01(pos);
		if (slider != null) slider.Value = m_scrollPos;
		RepositionItems();
	}

	public void ScrollListTo(float pos) { ScrollPosition = pos; }

	public void ScrollToItem(IUIListObject item, float scrollTime) { ScrollToItem(m_items.IndexOf(item), scrollTime); }

	// Scrolls so that the item is centred in the viewable area (as far as the ends allow), over
	// scrollTime seconds of engine frames.
	public void ScrollToItem(int index, float scrollTime)
	{
		if (index < 0 || index >= m_items.Count) return;
		float target = 0f;
		if (UnviewableArea > 0f)
			target = Mathf.Clamp01((ItemStart(index) + ItemLength(m_items[index]) / 2f - ViewLength / 2f) / UnviewableArea);
		if (scrollTime <= 0f) { ScrollPosition = target; return; }
		int tween = ++m_tween;
		float from = m_scrollPos, t = 0f;
		EZAnimation.Interpolator ease = EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.ExponentialOut);
		EZTicker.Add(dt =>
		{
			if (this == null || tween != m_tween) return false;
			t = Mathf.Min(t + dt, scrollTime);
			SetScroll(ease(t, from, target - from, scrollTime));
			return t < scrollTime;
		});
	}

	float ItemStart(int index)
	{
		float pos = spacingAtEnds ? itemSpacing : 0f;
		for (int i = 0; i < index; i++) pos += ItemLength(m_items[i]) + itemSpacing;
		return pos;
	}

	// Numbers the items, places them along the axis (centred across it) at the scroll position and
	// clips them.
	public void RepositionItems()
	{
		float view = ViewLength, content = ContentExtents;
		float shift = content < view ? (view - content) * (int)alignment / 2f : -m_scrollPos * UnviewableArea;
		float pos = spacingAtEnds ? itemSpacing : 0f;
		for (int i = 0; i < m_items.Count; i++)
		{
			IUIListObject item = m_items[i];
			item.Index = i;
			float len = ItemLength(item), start = pos + shift;
			pos += len + itemSpacing;
			Vector3 p = item.transform.localPosition;
			float centre = start + len / 2f;
			item.transform.localPosition = orientation == ORIENTATION.VERTICAL
				? new Vector3(0f, view / 2f - centre, p.z)
				: new Vector3(centre - view / 2f, 0f, p.z);
			Renderer r = item.gameObject.GetComponent<Renderer>();
			if (clipContents && r != null) r.enabled = start + len > 0f && start < view;
		}
	}

	// The list has no camera of its own here; this clips the items again.
	public void UpdateCamera() { RepositionItems(); }
}
