// Stand-in for the sprite/button UI kit: the sprite classes (SpriteRoot, SpriteBase, SimpleSprite,
// AutoSpriteBase, PackedSprite). A sprite keeps its size, anchor, colour, UVs, hidden state and
// frame animations; nothing is drawn.
using System;
using UnityEngine;

// A sprite is a mesh, so it always has a renderer.
[RequireComponent(typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD { UPPER_LEFT, UPPER_CENTER, UPPER_RIGHT, MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT }

	public float width;
	public float height;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.UPPER_LEFT;
	public Color color = Color.white;
	public Vector2 bleedCompensation;
	public Vector2 lowerLeftPixel;
	public Vector2 pixelDimensions;
	// UV rectangle worked out from lowerLeftPixel and pixelDimensions by InitUVs.
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] protected bool m_hidden;

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public virtual void SetColor(Color c) { color = c; }

	public virtual void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	public void SetAnchor(ANCHOR_METHOD a) { anchor = a; }

	public virtual void Hide(bool tf)
	{
		m_hidden = tf;
		Renderer r = GetComponent<Renderer>();
		if (r != null) r.enabled = !tf;
	}

	public bool IsHidden() { return m_hidden; }

	public void SetMaterial(Material m)
	{
		Renderer r = GetComponent<Renderer>();
		if (r != null && r.sharedMaterial != m)
		{
			r.sharedMaterial = m;
			InitUVs();
		}
	}

	// UVs of the pixel rectangle inside the material's texture (v counts up from the bottom, as the
	// pixel rectangle is given by its lower-left corner counted from the top).
	public virtual void InitUVs()
	{
		Renderer r = GetComponent<Renderer>();
		Texture tex = r != null && r.sharedMaterial != null ? r.sharedMaterial.mainTexture : null;
		if (tex == null || tex.width == 0 || tex.height == 0) return;
		float tw = tex.width, th = tex.height;
		uvRect = new Rect((lowerLeftPixel.x + bleedCompensation.x) / tw, 1f - (lowerLeftPixel.y - bleedCompensation.y) / th,
			(pixelDimensions.x - 2f * bleedCompensation.x) / tw, (pixelDimensions.y - 2f * bleedCompensation.y) / th);
	}

	// Back to plain drawing: white, shown.
	public virtual void Clear()
	{
		SetColor(Color.white);
		Hide(false);
	}
}

// The vertex colours of a sprite's mesh.
public class SpriteMesh
{
	public Color color = Color.white;
	public void UpdateColors(Color c) { color = c; }
}

public class SpriteBase : SpriteRoot
{
	SpriteMesh m_mesh;
	public SpriteMesh spriteMesh { get { return m_mesh ?? (m_mesh = new SpriteMesh()); } }

	public override void SetColor(Color c)
	{
		base.SetColor(c);
		spriteMesh.UpdateColors(c);
	}
}

public class SimpleSprite : SpriteBase
{
	public void Setup(float w, float h, Vector2 lowerleftPixel, Vector2 pixeldimensions, Material material)
	{
		SetSize(w, h);
		lowerLeftPixel = lowerleftPixel;
		pixelDimensions = pixeldimensions;
		Renderer r = GetComponent<Renderer>();
		if (r != null) r.sharedMaterial = material;
		InitUVs();
	}
}

// A sprite that plays frame animations: the animation's frames advance at its framerate over the
// frames that the engine runs; after loopCycles repeats (-1: for ever) it stops on its last frame.
public class AutoSpriteBase : SpriteBase
{
	public TextureAnim[] textureAnimations = new TextureAnim[0];
	UVAnimation[] m_anims;
	UVAnimation m_cur;
	int m_frame;
	int m_loops;
	float m_timeInFrame;
	bool m_playing;

	public UVAnimation[] animations
	{
		get
		{
			TextureAnim[] src = textureAnimations ?? new TextureAnim[0];
			if (m_anims == null || m_anims.Length != src.Length)
				m_anims = Array.ConvertAll(src, t => new UVAnimation(t));
			return m_anims;
		}
	}

	public bool IsAnimating() { return m_playing; }

	public void PlayAnim(int index)
	{
		if (index < 0 || index >= animations.Length) return;
		StartAnim(animations[index], 0);
	}

	public void SetFrame(int anim, int frame)
	{
		if (anim < 0 || anim >= animations.Length) return;
		m_cur = animations[anim];
		SetCurFrame(frame);
	}

	public void SetCurFrame(int frame)
	{
		if (m_cur == null) m_cur = animations.Length > 0 ? animations[0] : null;
		if (m_cur == null || m_cur.frames.Length == 0) return;
		m_frame = Mathf.Clamp(frame, 0, m_cur.frames.Length - 1);
		m_timeInFrame = 0f;
		CSpriteFrame f = m_cur.frames[m_frame];
		if (f != null) uvRect = f.uvs;
	}

	public void SetFramerate(float fps)
	{
		if (m_cur != null) m_cur.framerate = fps;
	}

	public override void Clear()
	{
		base.Clear();
		m_playing = false;
	}

	void StartAnim(UVAnimation a, int frame)
	{
		m_cur = a;
		m_loops = 0;
		SetCurFrame(frame);
		if (a.frames.Length == 0) return;
		bool wasQueued = m_playing;
		m_playing = true;
		if (!wasQueued) EZTicker.Add(Step);
	}

	bool Step(float dt)
	{
		if (this == null || !m_playing) return m_playing = false;
		if (m_cur.framerate <= 0f) return true;
		m_timeInFrame += dt;
		float frameTime = 1f / m_cur.framerate;
		while (m_timeInFrame >= frameTime)
		{
			m_timeInFrame -= frameTime;
			if (m_frame + 1 < m_cur.frames.Length)
				SetCurFrameKeepTime(m_frame + 1);
			else if (m_cur.loopCycles < 0 || m_loops < m_cur.loopCycles)
			{
				m_loops++;
				SetCurFrameKeepTime(0);
			}
			else
				return m_playing = false;
		}
		return true;
	}

	void SetCurFrameKeepTime(int frame)
	{
		float t = m_timeInFrame;
		SetCurFrame(frame);
		m_timeInFrame = t;
	}
}

public class PackedSprite : AutoSpriteBase
{
}
