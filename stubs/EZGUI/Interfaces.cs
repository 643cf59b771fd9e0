// Stand-in for the sprite/button UI kit: its control, list-item, focus and drag-drop contracts and
// its sprite-frame records.
using UnityEngine;

public interface IEZDragDrop
{
	GameObject gameObject { get; }
}

public interface IUIObject : IEZDragDrop
{
	Transform transform { get; }
	bool controlIsEnabled { get; set; }
	bool IsHidden();
	void OnInput(ref POINTER_INFO ptr);
}

// A control that takes keyboard text; none of the screens has one, so it holds only its object.
public interface IKeyFocusable
{
	GameObject gameObject { get; }
}

public interface IUIListObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	int Index { get; set; }
	void SetList(UIScrollList list);
	UIScrollList GetScrollList();
	// Extent of the item along each axis, in local units.
	Vector2 Size { get; }
}

public class EZDragDropParams
{
	public EZDragDropEvent evt;
}

// One frame of a sprite sheet: its UV rectangle in the atlas.
[System.Serializable]
public class CSpriteFrame
{
	public Rect uvs;
}

// A named frame sequence as set up on a sprite; played by the sprite at framerate frames per
// second, repeated loopCycles more times (-1: for ever).
[System.Serializable]
public class TextureAnim
{
	public string name;
	public int loopCycles;
	public float framerate = 15f;
	public CSpriteFrame[] spriteFrames = new CSpriteFrame[0];
}

// The runtime form of a TextureAnim that a sprite plays.
public class UVAnimation
{
	public int loopCycles;
	public float framerate;
	public CSpriteFrame[] frames;

	public UVAnimation(TextureAnim src)
	{
		loopCycles = src.loopCycles;
		framerate = src.framerate;
		frames = src.spriteFrames ?? new CSpriteFrame[0];
	}

	public int GetFrameCount() { return frames.Length; }
}
