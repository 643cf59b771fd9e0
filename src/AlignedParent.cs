/*
 * Lays out the direct AlignedChild objects of this object in one row, ordered by their starting x
 * position. Awake collects and sorts the children once. UpdateChildren refreshes their text, adds
 * up the widths of the active ones, then places them edge to edge from a start offset chosen by
 * Alignment.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class AlignedParent : MonoBehaviour
{
	public enum Align
	{
		LEFT,
		CENTER,
		RIGHT
	}


	public Align Alignment = Align.CENTER;

	private List<AlignedChild> _children;

	private void Awake()
	{
		_children = new List<AlignedChild>(GetComponentsInChildren<AlignedChild>(true));

		// Only our immediate children.
		foreach(AlignedChild child in _children.ToList())
		{
			if (child.transform.parent != transform)
				_children.Remove(child);
		}

		// The order is fixed here, so the x positions that UpdateChildren later writes never
		// reorder the children.
		_children = _children.OrderBy(x => x.transform.localPosition.x).ToList();
	}

	public void UpdateChildren()
	{
		if (_children == null || _children.Count == 0)
			return;

		float totalWidth = 0.0f;

		foreach(AlignedChild child in _children)
		{
			SpriteText t = child.GetComponent<SpriteText>();

			if (t != null && !child.ShouldBeLocalizedExternally)
			{
				LocalizationComponent localization = child.GetComponent<LocalizationComponent>();

				if (localization != null)
					t.Text = Zenmetor.Localization.Strings.GetString(localization.Id);

				t.UpdateMesh();
			}

			if (child.gameObject.activeSelf)
				totalWidth += child.GetWidth();
		}

		float pos = 0.0f;

		switch (Alignment)
		{
			case Align.LEFT:
				pos = 0.0f;
				break;
			case Align.CENTER:
				// For example, widths 2 and 4 give a total of 6 and a start of -3, so the children
				// sit at -3 and -1.
				pos = -totalWidth/2.0f;
				break;
			case Align.RIGHT:
				pos = -totalWidth;
				break;
		}

		foreach(AlignedChild child in _children)
		{
			if (child.gameObject.activeSelf)
			{
				Vector3 p = child.transform.localPosition;
				p.x = pos;
				child.transform.localPosition = p;

				pos += child.GetWidth();
			}
		}
	}
}
