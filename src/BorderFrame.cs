/*
 * Lays out nine sprite pieces (four corners, four edges and a center) into a rectangle of a given
 * width and height, in edit mode as well as at run time. Each Piece owns one sprite instantiated
 * from its prefab under the frame's transform, anchored at its middle and rotated and flipped as
 * configured. UpdatePieces first has every piece rebuild or refresh its sprite through Init. It
 * then keeps the corners at prefab size and stretches the edges and center to fill the space
 * between them. The SetSize family stores the new outer size and reruns that layout.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class BorderFrame : MonoBehaviour
{
	public enum FLIP
	{
		NONE,
		HORIZONTAL,
		VERTICAL,
		BOTH
	}
	
	public enum ROTATION
	{
		NONE   = 0,
		ROT_90 = 90,
		ROT_180 = 180,
		ROT_270 = 270
	}

	[Serializable]
	public class Piece
	{
		public SpriteRoot spritePrefab;
		public FLIP flip;
		public ROTATION rotation;
		
		[HideInInspector]
		public SpriteRoot sprite;
		[HideInInspector]
		public SpriteRoot oldSpritePrefab;
		
		//runtime vars
		private float _flipHor = 1f;
		private float _flipVer = 1f;
		
		/// <summary>
		/// Reports the width as seen on screen. For a 90 or 270 degree rotation the sprite's height
		/// lies along x, and Abs removes the negative sign that SetSize gives flipped sprites.
		/// </summary>
		public float width
		{
			get
			{
				if (sprite == null)
					return 0.0f;
				return Mathf.Abs(rotation == ROTATION.ROT_90 || rotation == ROTATION.ROT_270 ? sprite.height : sprite.width);
			}
		}
		
		public float height
		{
			get
			{
				if (sprite == null)
					return 0.0f;
				return Mathf.Abs(rotation == ROTATION.ROT_90 || rotation == ROTATION.ROT_270 ? sprite.width : sprite.height);
			}
		}

		public SpriteRoot spr { get { return sprite; } }

		//
		// Paper internal methods
		//

		public void Init(BorderFrame paver)
		{
			// Rebuilds the sprite when the prefab was changed or the instance was lost.
			// DestroyImmediate removes the old instance at once, which also works in edit mode.
			if (oldSpritePrefab != spritePrefab || (sprite == null && spritePrefab != null))
			{
				if (sprite != null)
				{
					DestroyImmediate(sprite.gameObject);
				}

				oldSpritePrefab = spritePrefab;
				if (spritePrefab == null)
				{
					sprite = null;
					SetSize(0, 0);
				}
				else
				{
					GameObject newObj = Instantiate(spritePrefab.gameObject) as GameObject;
					newObj.name = spritePrefab.gameObject.name;
					newObj.transform.parent = paver.transform;
					newObj.transform.localPosition = Vector3.zero;
					newObj.transform.localScale = new Vector3(1, 1, 1);
					
					sprite = newObj.GetComponent<SpriteRoot>();
					sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);
					SetSize(spritePrefab.width, spritePrefab.height);
				}
			}

			if (sprite != null)
			{
				// A flip is stored as a -1 factor, which SetSize multiplies into the sprite's size
				// to mirror it.
				_flipHor = (flip == FLIP.HORIZONTAL || flip == FLIP.BOTH) ? -1 : 1;
				_flipVer = (flip == FLIP.VERTICAL ||  flip == FLIP.BOTH) ? -1 : 1;
				
				//update size, which might've been changed
				SetSpriteRotation((int)rotation);
				
				// Setup the correct bleed comp.
				SetSpriteBleedCompensation(paver.bleedCompensationOverride ? paver.bleedCompensation : spritePrefab.bleedCompensation);
			}
		}

		public void ResetSize()
		{
			float w = spritePrefab != null ? spritePrefab.width : 0;
			float h = spritePrefab != null ? spritePrefab.height : 0;
			SetSize(w, h);
		}
		
		public void SetWidth(float w)
		{
			float h = spritePrefab != null ? spritePrefab.height : 0;
			SetSize(w, h);
		}

		public void SetHeight(float h)
		{
			float w = (spritePrefab != null) ? spritePrefab.width : 0;
			SetSize(w, h);
		}
		
		/// <summary>
		/// Takes the size as seen on screen, and for 90 or 270 degrees swaps the two values into
		/// the sprite's own axes. Example: w 40, h 10, ROT_90 with a HORIZONTAL flip gives
		/// SetSpriteSize(-10, 40). Does nothing before Init has created a sprite.
		/// </summary>
		public void SetSize(float w, float h)
		{
			if (sprite != null)
			{
				if (rotation == ROTATION.ROT_90 || rotation == ROTATION.ROT_270)
				{
					SetSpriteSize(h * _flipHor, w * _flipVer);
				}
				else
				{
					SetSpriteSize(w * _flipHor, h * _flipVer);
				}
			}
		}
		
		public void SetPosition(float x, float y, float z)
		{
			if (sprite != null)
			{
				Vector3 vPosition = new Vector3(x, y, z);
				
				//small optimization to prevent per-frame GC garbage!
				if (sprite.transform.localPosition != vPosition)
				{
					sprite.transform.localPosition = vPosition;
				}
			}
		}
		
		//internal sprite methods
		private void SetSpriteSize(float w, float h)
		{
			if (sprite.width != w || sprite.height != h)
			{
				sprite.SetSize(w, h);
			}
		}
		
		/// <summary>
		/// The ROTATION enum values are degrees, so they pass straight through as the z angle.
		/// </summary>
		private void SetSpriteRotation(float rotation)
		{
			if (sprite.transform.localEulerAngles.z != rotation)
			{
				sprite.transform.localEulerAngles = new Vector3(0f, 0f, rotation);
			}
		}

		private void SetSpriteBleedCompensation(Vector2 bleedCompensation)
		{
			if (sprite.bleedCompensation != bleedCompensation)
			{
				sprite.bleedCompensation = bleedCompensation;
			}
		}
	}

	#region variables
	public float width;
	public float height;

	public bool bleedCompensationOverride = false;
	public Vector2 bleedCompensation;
	public bool showGizmoFrame = true;

	public Piece center = new Piece();
	public Piece left = new Piece();
	public Piece right = new Piece();
	public Piece top = new Piece();
	public Piece bottom = new Piece();
	public Piece leftTop = new Piece();
	public Piece rightTop = new Piece();
	public Piece leftBottom = new Piece();
	public Piece rightBottom = new Piece();
	#endregion

	#region template methods
	void Update()
	{
	}
	#endregion

	#region public methods
	/// <summary>
	/// Every Init runs before any size is read, because the widths and heights come from the
	/// sprites that Init creates. Positions are relative to the frame center, so x = -width/2 + w/2
	/// puts a piece of width w flush with the left side.
	/// </summary>
	public void UpdatePieces()
	{
		// init paper pieces
		leftTop.Init(this);
		top.Init(this);
		rightTop.Init(this);
		
		left.Init(this);
		center.Init(this);
		right.Init(this);
		
		leftBottom.Init(this);
		bottom.Init(this);
		rightBottom.Init(this);
		
		// update paper size
		leftTop.ResetSize();
		leftTop.SetPosition(-width/2 + leftTop.width/2, height/2 - leftTop.height/2, 0);
		float ltw = leftTop.width;
		float lth = leftTop.height;
		
		rightTop.ResetSize();
		rightTop.SetPosition(width/2 - rightTop.width/2, height/2 - rightTop.height/2, 0);
		float rtw = rightTop.width;
		float rth = rightTop.height;
		
		//top
		top.SetWidth(width - (ltw + rtw));
		// Example: width 100, ltw 10 and rtw 20 give a top piece of width 70 centered at x = -5,
		// spanning -40 to 30 between the two corners.
		top.SetPosition((ltw - rtw)/2, height/2 - top.height/2, 0);
		float th = top.height;
		
		leftBottom.ResetSize();
		leftBottom.SetPosition(-width/2 + leftBottom.width/2, -height/2 + leftBottom.height/2, 0);
		float lbw = leftBottom.width;
		float lbh = leftBottom.height;
		
		rightBottom.ResetSize();
		rightBottom.SetPosition(width/2 - rightBottom.width/2, -height/2 + rightBottom.height/2, 0);
		float rbw = rightBottom.width;
		float rbh = rightBottom.height;
		
		//bottom
		bottom.SetWidth(width - (lbw + rbw));
		bottom.SetPosition((lbw - rbw)/2, -height/2 + bottom.height/2, 0);
		// Each side piece keeps its current width and stretches its height to the gap between its
		// corners. The center then fills what the four edges leave.
		float bh = bottom.height;
		
		//left
		left.SetSize(left.width, height - (lth + lbh));
		left.SetPosition(-width/2 + left.width/2, (lbh - lth)/2, 0);
		float lw = left.width;
		
		//right
		right.SetSize(right.width, height - (rth + rbh));
		right.SetPosition(width/2 - right.width/2, (rbh - rth)/2, 0);
		float rw = right.width;
		
		//center
		center.SetSize(width - (lw + rw), height - (th + bh));
		center.SetPosition((lw - rw)/2, (bh - th)/2, 0);
	}

	public void SetWidth(float w)
	{
		SetSize(w, height);
	}

	public void SetHeight(float h)
	{
		SetSize(width, h);
	}

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
		UpdatePieces();
	}

	public void SetInnerWidth(float w)
	{
		// The inner width adds the widths of the side pieces. SetInnerHeight and SetInnerSize add
		// the top and bottom heights.
		SetSize(w + left.width + right.width, height);
	}

	public void SetInnerHeight(float h)
	{
		SetSize(width, h + top.height + bottom.height);
	}

	public void SetInnerSize(float w, float h)
	{
		// The side widths and the top and bottom heights are read from the sprites as they stand
		// before this layout runs.
		width = w + left.width + right.width;
		height = h + top.height + bottom.height;
		UpdatePieces();
	}
	#endregion

}
