// Stand-in for the sprite/button UI kit: SpriteText, a bitmap-font text. It keeps its text, colour,
// size, spacing, anchor and alignment, strips the inline colour codes ("RGBA(r,g,b,a)", "[#]"),
// wraps at maxWidth and lays the lines out with a fixed glyph width of half the character size.
using System.Text.RegularExpressions;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos { Upper_Left, Upper_Center, Upper_Right, Middle_Left, Middle_Center, Middle_Right, Lower_Left, Lower_Center, Lower_Right }
	public enum Alignment_Type { Left, Center, Right }

	static readonly Regex ColorCode = new Regex(@"RGBA\([^)]*\)|\[#[0-9A-Fa-f]*\]");

	public string text = "";
	public float characterSize = 16f;
	public float characterSpacing = 1f;
	public float lineSpacing = 1.1f;
	// Lines wrap at spaces to stay within this width; 0 means no wrapping.
	public float maxWidth;
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public Alignment_Type alignment = Alignment_Type.Left;
	public Color color = Color.white;
	[SerializeField] bool m_hidden;
	string m_display = "";
	string m_layoutKey;

	public string Text
	{
		get { return text; }
		set
		{
			text = value ?? "";
			UpdateMesh();
		}
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public void SetColor(Color c) { color = c; }
	public void SetCharacterSize(float size) { characterSize = size; UpdateMesh(); }
	public void SetAnchor(Anchor_Pos a) { anchor = a; }
	public Anchor_Pos Anchor { get { return anchor; } set { anchor = value; } }
	public void SetAlignment(Alignment_Type a) { alignment = a; }

	public void Hide(bool tf)
	{
		m_hidden = tf;
		Renderer r = GetComponent<Renderer>();
		if (r != null) r.enabled = !tf;
	}

	public bool IsHidden() { return m_hidden; }

	// Lays the text out again after a field (maxWidth, characterSize, ...) was set directly.
	public void UpdateMesh()
	{
		char[] s = ColorCode.Replace(text ?? "", "").ToCharArray();
		if (maxWidth > 0f)
		{
			int lineStart = 0, lastSpace = -1;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\n') { lineStart = i + 1; lastSpace = -1; continue; }
				if (s[i] == ' ') lastSpace = i;
				if (WidthOf(i - lineStart + 1) > maxWidth && lastSpace > lineStart)
				{
					s[lastSpace] = '\n';
					lineStart = lastSpace + 1;
					lastSpace = -1;
				}
			}
		}
		m_display = new string(s);
		m_layoutKey = LayoutKey;
	}

	string LayoutKey { get { return text + "|" + maxWidth + "|" + characterSize + "|" + characterSpacing; } }

	// The text as shown: colour codes removed, wrapped lines split by '\n'.
	public string DisplayString
	{
		get
		{
			if (m_layoutKey != LayoutKey) UpdateMesh();
			return m_display;
		}
	}

	string[] Lines { get { return DisplayString.Split('\n'); } }

	float WidthOf(int chars)
	{
		return chars <= 0 ? 0f : chars * characterSize * 0.5f + (chars - 1) * characterSpacing;
	}

	public float GetWidth(string s) { return WidthOf(ColorCode.Replace(s ?? "", "").Length); }

	public float TotalWidth
	{
		get
		{
			float w = 0f;
			foreach (string line in Lines) w = Mathf.Max(w, WidthOf(line.Length));
			return w;
		}
	}

	public float BaseHeight { get { return characterSize; } }
	public float LineSpan { get { return characterSize * lineSpacing; } }

	public int GetDisplayLineCount() { return Lines.Length; }

	// For the character at charIndex of DisplayString: lines up to and including its line, lines
	// after it, and its line's index.
	public int GetDisplayLineCount(int charIndex, out int linesBefore, out int linesAfter, out int displayLine)
	{
		string[] lines = Lines;
		displayLine = LineOf(charIndex, out _);
		linesBefore = displayLine + 1;
		linesAfter = lines.Length - linesBefore;
		return lines.Length;
	}

	int LineOf(int charIndex, out int column)
	{
		string[] lines = Lines;
		int start = 0;
		for (int i = 0; i < lines.Length; i++)
		{
			if (charIndex <= start + lines[i].Length || i == lines.Length - 1)
			{
				column = Mathf.Clamp(charIndex - start, 0, lines[i].Length);
				return i;
			}
			start += lines[i].Length + 1;
		}
		column = 0;
		return 0;
	}

	float Height { get { return BaseHeight + LineSpan * (Lines.Length - 1); } }

	// Local top-left corner of the text block, from the anchor.
	Vector2 TopLeft
	{
		get
		{
			int col = (int)anchor % 3, row = (int)anchor / 3;
			return new Vector2(-TotalWidth * col / 2f, Height * row / 2f);
		}
	}

	// World position of the bottom of the line, just before the character at charIndex.
	public Vector3 GetInsertionPointPos(int charIndex)
	{
		string[] lines = Lines;
		int column;
		int line = LineOf(charIndex, out column);
		float slack = TotalWidth - WidthOf(lines[line].Length);
		float x = TopLeft.x + slack * (int)alignment / 2f + column * (characterSize * 0.5f + characterSpacing);
		float y = TopLeft.y - line * LineSpan - BaseHeight;
		return transform.TransformPoint(new Vector3(x, y, 0f));
	}

	public Vector3 UnclippedTopLeft
	{
		get { return transform.TransformPoint(new Vector3(TopLeft.x, TopLeft.y, 0f)); }
	}

	public Vector3 UnclippedBottomRight
	{
		get { return transform.TransformPoint(new Vector3(TopLeft.x + TotalWidth, TopLeft.y - Height, 0f)); }
	}
}
