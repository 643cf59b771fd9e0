/*
 * Shows short pop-up texts from a fixed pool of SpriteText children. A new message takes a free
 * slot first, or else the slot that has been shown longest. Create turns each child into a slot
 * and hides it. SetText places a slot at a screen fraction and lets Update animate it toward a
 * corner target, while SetTextWithoutChangePosition leaves the slot where it is. Update runs each
 * slot's timer and hides the slot when its clear time runs out.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUD_ArcadeTextArray : HUD_Element
{
	protected List<ArcadeText> _texts;
	private Vector3 _targetPos = new Vector3(0, 0, (Constants.GUIDepth.UI + 2) * Constants.GUIDepth.ResMult);

	protected override void Create()
	{
        // Target in UI screen pixels: 130 from the left edge and 65 below the top, at the same
        // fixed UI depth used by every screen-to-world conversion here.
        _targetPos.Set(130, Singleton.UI.UICamera.pixelHeight - 65, (Constants.GUIDepth.UI + 2) * Constants.GUIDepth.ResMult);
		base.Create();
		transform.gameObject.SetActive(true);
		SetEnable(true);

		_texts = new List<ArcadeText>();
		for(int i = 0; i < transform.childCount; ++i)
		{
			ArcadeText txt = new ArcadeText();
			txt.Text = transform.GetChild(i).GetComponent<SpriteText>();
			// A slot's shadow is the first child of its text object, if there is one; the shadow
			// mirrors only the string, not the colour.
			txt.TextShadow = txt.Text.transform.childCount != 0 ? txt.Text.transform.GetChild(0).GetComponent<SpriteText>() : null;
			_texts.Add(txt);
			transform.GetChild(i).gameObject.SetActive(false);
		}

	}
	protected override void Init()
	{
		base.Init();
	}

	public void SetTextWithoutChangePosition(string text,Color color,float clearTime)
	{
		if (_texts == null || _texts.Count == 0)
			return;
		// If every slot is busy, the loop below takes the one with the largest TimeInUse, so the
		// oldest message is replaced.
		ArcadeText t = _texts.Find((tex) => { return !tex.InUse; });
		if (t == null)
		{
			foreach (var item in _texts)
			{
				if (t == null || item.TimeInUse > t.TimeInUse)
					t = item;
			}
		}
		if (t != null)
		{
			t.canMove = false;
			t.Text.Color = color;
			t.ClearTime = clearTime;
			t.InUse = true;
			t.Text.Text = text;
			t.TimeInUse = 0;

			if (t.TextShadow != null)
			{
				t.TextShadow.Text = text;
			}

			t.Text.enabled = true;
			t.Text.gameObject.SetActive(true);
		}
	}

	public void SetText(string text, float x, float y, Color color, float clearTime,bool up)
	{
		if (_texts == null || _texts.Count == 0)
			return;
		ArcadeText t = _texts.Find((tex) => { return !tex.InUse; });
		if (t == null)
		{
			foreach (var item in _texts)
			{
				if (t == null || item.TimeInUse > t.TimeInUse)
					t = item;
			}
		}
		if (t != null)
		{
			// x and y are fractions of the UI camera's pixel size; for example, 0.5, 0.5 is the
			// screen centre.
			Vector3 pos = new Vector3(Singleton.UI.UICamera.pixelWidth * x, Singleton.UI.UICamera.pixelHeight * y, (Constants.GUIDepth.UI + 2) * Constants.GUIDepth.ResMult);
			t.Text.transform.position = Singleton.UI.UICamera.ScreenToWorldPoint(pos);
			t.Text.Color = color;
			t.ClearTime = clearTime;
			t.InUse = true;
			t.Text.Text = text;
			if (t.TextShadow != null)
			{
				t.TextShadow.Text = text;
			}

			t.Text.enabled = true;
			t.Text.gameObject.SetActive(true);

			// The control point shares the start's column and the target's row, so the curve first
			// heads toward the target's height and then bends across to it.
			t.middlePos = new Vector3(pos.x, _targetPos.y, pos.z);
			t.startPos = new Vector3(pos.x, pos.y, pos.z);

			t.up = up;
			t.TimeInUse = 0;
			t.canMove = true;
		}
	}

	void Update()
	{
		if (GameplayRoot.IsGamePaused)
			return;

		foreach (var item in _texts)
		{
			if (!item.InUse)
				continue;
			item.TimeInUse += Time.deltaTime;
			if (item.TimeInUse >= item.ClearTime)
			{
				item.Text.enabled = false;
				item.Text.gameObject.SetActive(false);

				item.InUse = false;
				item.TimeInUse = 0;
				item.Text.transform.localScale = Vector3.one;
			}
			else if(item.canMove)
			{
				// Squared progress eases the motion: at half the clear time, deltaT is 0.25.
				float deltaT = item.TimeInUse / item.ClearTime;
                deltaT *= deltaT;
				if (!item.up)
				{
					// This is a quadratic Bezier in screen pixels from startPos through middlePos
					// to _targetPos, converted to world space every frame.
					item.Text.transform.position = Singleton.UI.UICamera.ScreenToWorldPoint((1 - deltaT) * (1 - deltaT) * item.startPos
														 + 2 * deltaT * (1 - deltaT) * item.middlePos
														 + deltaT * deltaT * _targetPos);

				}
				else
				{
					item.Text.transform.position += Vector3.up * deltaT;
				}

				float change = 0.80f;//разница между масштабом сдвигом и опасити
				// Scaling and fading start once deltaT passes 0.8, which is about 89% of the clear
				// time; at deltaT 0.9, t is 0.5, giving scale 2 and alpha 0.5.
				if (deltaT > change)
				{
					float t = (deltaT - change) / (1 - change);
					item.Text.transform.localScale = Vector3.one * Mathf.Lerp(1, 3, t);
					item.Text.color.a = Mathf.Lerp(1, 0, t);

				}
			}
		}
	}

	public override EHUDElementState Visibility
	{
		set
		{
			if (!CheckNewVisibleState(value))
				return;
			switch (value)
			{
				// Active and Disabled both keep the element enabled; only Hidden disables it.
				case EHUDElementState.Active:
					SetEnable(true);
					break;
				case EHUDElementState.Disabled:
					SetEnable(true);
					break;
				case EHUDElementState.Hidden:
					SetEnable(false);
					break;
			}
			SaveVisibleState(value);
		}
	}

	protected class ArcadeText
	{
		public SpriteText Text;
		public SpriteText TextShadow;
		public bool InUse;
		public float TimeInUse;
		public bool up;

		public Vector3 middlePos = Vector3.zero;
		public Vector3 startPos = Vector3.zero;

		public bool canMove = true;

		public float ClearTime = 1.0f;
	}
}
