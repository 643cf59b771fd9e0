/*
 * Builds a nine-slice frame from nine Piece slots (four corners, four edges and a center) and
 * stretches them to fill a given width and height. Each piece with a texture gets its own child
 * PackedSprite. Init clears the children, has every piece create its sprite, then runs
 * UpdateSizesAndPositions; every later size or scale change goes through that same layout pass.
 * Pieces read the material, uiScale and bleedCompensation of their owning frame, so Init must run
 * before piece methods that use _frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CompositeFrame : MonoBehaviour
{

    //==========================================================================================
    public enum ORIENTATION
    {
        HORIZONTAL, VERTICAL, BOTH
    }

    public ORIENTATION orientation = ORIENTATION.BOTH;
    public enum ROTATION
    {
        /// <summary>
        /// Each value is the angle in degrees, and UpdateRotation casts the enum straight to the Z
        /// rotation.
        /// </summary>
        ROT_0 = 0, ROT_90 = 90, ROT_180 = 180, ROT_270 = 270
    }

    public enum FLIP
    {
        /// <summary>
        /// FLIP_BOTH is both single-axis bits combined, and SetSize tests for it alongside each
        /// single flag.
        /// </summary>
        NO_FLIP = 0, FLIP_HOR = 1 << 0, FLIP_VER = 1 << 1, FLIP_BOTH = FLIP_HOR | FLIP_VER
    }

    public enum LAYOUT
    {
        CUSTOM = 0, AUTO_ROTATE = 1, AUTO_FLIP = 2
    }

    /// <summary>
    /// One slot of the frame: a texture, how to flip and rotate it, and the sprite built from it.
    /// width and height give the on-screen size after rotation, which is what the layout measures.
    /// </summary>
    [System.Serializable]
    public class Piece
    {
        public PackedSprite sprite;

        public Texture2D texture;

        public FLIP flip;
        public ROTATION rotation;

        public string name;

        /// <summary>
        /// Set by Init. It is the parent of the created sprite and supplies the shared material,
        /// scale and bleed settings.
        /// </summary>
        public CompositeFrame _frame;

        public Piece(string name)
        {
            this.name = name;
        }

        public void Init(CompositeFrame frame)
        {
            _frame = frame;
            CreateGameObject();
        }


        /// <summary>
        /// An empty slot reports zero and so takes no room in the layout. Abs strips the negative
        /// sign that SetSize uses for flipped axes, and a quarter-turn swaps which sprite dimension
        /// shows horizontally.
        /// </summary>
        public float width
        {
            get
            {
                if (sprite == null)
                    return 0;
                return Mathf.Abs((rotation == ROTATION.ROT_90 || rotation == ROTATION.ROT_270) ? sprite.height : sprite.width);
            }

        }

        public float height
        {
            get
            {
                if (sprite == null)
                    return 0;
                return Mathf.Abs((rotation == ROTATION.ROT_90 || rotation == ROTATION.ROT_270) ? sprite.width : sprite.height);
            }

        }

        public void SetPosition(float x, float y, float z)
        {
            if (sprite != null)
            {
                Vector3 newPosition = new Vector3(x, y, z);
                sprite.transform.localPosition = newPosition;
            }

        }

        public void SetRotation(float rotation)
        {
            if (sprite != null)
                sprite.transform.localEulerAngles = new Vector3(0, 0, rotation);
        }

        /// <summary>
        /// Keeps the piece's current on-screen height. For a piece rotated 90 or 270 degrees,
        /// SetSize then swaps the axes.
        /// </summary>
        public void SetWidth(float w)
        {
            float h = height;
            SetSize(w, h);
        }

        public void SetHeight(float h)
        {
            float w = (sprite != null) ? Mathf.Abs(sprite.width) : 0;
            SetSize(w, h);
        }

        /// <summary>
        /// Converts an on-screen size to the sprite's own axes: a flipped axis gets a negative
        /// size, and a 90 or 270 degree turn swaps w and h. For example, w=30, h=10, FLIP_HOR and
        /// ROT_90 give sprite.SetSize(-10, 30).
        /// </summary>
        public void SetSize(float w, float h)
        {
            if (sprite != null)
            {
                float s1 = (flip == FLIP.FLIP_HOR || flip == FLIP.FLIP_BOTH) ? -1 : 1;
                float s2 = (flip == FLIP.FLIP_VER || flip == FLIP.FLIP_BOTH) ? -1 : 1;

                if (rotation == ROTATION.ROT_90 || rotation == ROTATION.ROT_270)
                    sprite.SetSize(h * s1, w * s2);
                else
                    sprite.SetSize(w * s1, h * s2);
            }

        }

        /// <summary>
        /// Natural size is texture pixels times the frame's uiScale, so a 128x64 texture at 0.15625
        /// becomes 20x10. Without a texture nothing changes.
        /// </summary>
        public void ResetSize()
        {
            if (texture != null)
            {
                float w = texture.width * _frame.uiScale;
                float h = texture.height * _frame.uiScale;

                SetSize(w, h);
            }
        }

        public void UpdateMaterial()
        {
            if (_frame.material != null && sprite != null)
            {
                sprite.SetMaterial(_frame.material);
            }
        }

        /// <summary>
        /// A quarter-turn swaps the axes SetSize writes to, so the size is rebuilt after turning.
        /// </summary>
        public void UpdateRotation()
        {
            SetRotation((float)rotation);
            ResetSize();
        }

        public void SetSpriteBleedCompensation(Vector2 bleedCompensation)
        {
            if (sprite != null)
                sprite.bleedCompensation = bleedCompensation;
        }

        /// <summary>
        /// Acts only on a different value, so setting the same rotation keeps any stretched size.
        /// </summary>
        public void SetRotation(ROTATION newRotation)
        {
            if (rotation != newRotation)
            {
                rotation = newRotation;
                UpdateRotation();
            }
        }

        public void SetFlip(FLIP newFlip)
        {
            if (flip != newFlip)
            {
                flip = newFlip;
                ResetSize();
            }
        }

        /// <summary>
        /// The old sprite's GameObject is destroyed at once and a new one is built. With a null
        /// texture, CreateGameObject makes nothing and the slot stays empty.
        /// </summary>
        public void SetTexture(Texture2D newTexture)
        {
            if (texture != newTexture)
            {
                if (sprite != null)
                    GameObject.DestroyImmediate(sprite.gameObject);

                texture = newTexture;

                CreateGameObject();
            }
        }

        /// <summary>
        /// The texture goes first so that the new sprite exists before flip and rotation apply.
        /// CreateGameObject already applies the stored flip and rotation, and the two setters act
        /// only on values that differ.
        /// </summary>
        public void SetPiece(Texture2D texture, FLIP flip, ROTATION rotation)
        {
            SetTexture(texture);
            SetFlip(flip);
            SetRotation(rotation);
        }

        /// <summary>
        /// Creates a child named after the piece at the frame's origin and on the frame's layer. It
        /// then applies material, rotation, bleed compensation and natural size.
        /// </summary>
        public void CreateGameObject()
        {
            if (texture)
            {
                GameObject go = new GameObject(name);

                go.transform.parent = _frame.transform;

                go.transform.localPosition = new Vector3(0, 0, 0);

                go.layer = _frame.gameObject.layer;

                sprite = go.AddComponent<PackedSprite>();

                UpdateMaterial();
                UpdateRotation();
                SetSpriteBleedCompensation(_frame.bleedCompensation);

                ResetSize();
            }
        }
    }

    //==========================================================================================
    public LAYOUT layout = LAYOUT.CUSTOM;

    public Piece center = new Piece("Center");
    public Piece left = new Piece("Left");
    public Piece right = new Piece("Right");
    public Piece top = new Piece("Top");
    public Piece bottom = new Piece("Bottom");

    public Piece leftTop = new Piece("Left Top");
    public Piece rightTop = new Piece("Right Top");
    public Piece leftBottom = new Piece("Left Bottom");
    public Piece rightBottom = new Piece("Right Bottom");

    public float width;
    public float height;

    public Material material;

    public float uiScale = 0.15625f;
    public Vector2 bleedCompensation;

    /// <summary>
    /// Unity serializes this public field with the component, so the editor builds the pieces once
    /// rather than on every enable.
    /// </summary>
    public bool wasInitilized = false;
    
    public bool showGizmoFrame = true;
    
    public bool shouldScaleBorders = true;

    void OnEnable()
    {
        if (Application.isEditor && !wasInitilized)
        {
            wasInitilized = true;
            Init();
        }
    }

    /// <summary>
    /// Each Piece.Init adds a new child. Destroying all children first keeps repeated calls from
    /// stacking duplicate sprites.
    /// </summary>
    public void Init()
    {
        DestroyChildren();

        leftTop.Init(this);
        top.Init(this);
        rightTop.Init(this);
        left.Init(this);
        center.Init(this);
        right.Init(this);
        leftBottom.Init(this);
        bottom.Init(this);
        rightBottom.Init(this);

        SetMaterial(material);
        UpdateBleedCompensation();

        UpdateSizesAndPositions();
    }

    public void SetMaterial(Material newMaterial)
    {
        if (material != newMaterial)
        {
            material = newMaterial;

            leftTop.UpdateMaterial();
            top.UpdateMaterial();
            rightTop.UpdateMaterial();
            left.UpdateMaterial();
            center.UpdateMaterial();
            right.UpdateMaterial();
            leftBottom.UpdateMaterial();
            bottom.UpdateMaterial();
            rightBottom.UpdateMaterial();
        }
    }

    public void SetBleedCompensation(Vector2 newBleedCompensation)
    {
        if (bleedCompensation != newBleedCompensation)
        {
            bleedCompensation = newBleedCompensation;

            UpdateBleedCompensation();
        }
    }

    void UpdateBleedCompensation()
    {
        leftTop.SetSpriteBleedCompensation(bleedCompensation);
        top.SetSpriteBleedCompensation(bleedCompensation);
        rightTop.SetSpriteBleedCompensation(bleedCompensation);
        left.SetSpriteBleedCompensation(bleedCompensation);
        center.SetSpriteBleedCompensation(bleedCompensation);
        right.SetSpriteBleedCompensation(bleedCompensation);
        leftBottom.SetSpriteBleedCompensation(bleedCompensation);
        bottom.SetSpriteBleedCompensation(bleedCompensation);
        rightBottom.SetSpriteBleedCompensation(bleedCompensation);
    }

    public void SetUIScale(float newUIScale)
    {
        if (uiScale != newUIScale)
        {
            uiScale = newUIScale;

            UpdateSizesAndPositions();
        }
    }

    public void SetSize(float width, float height)
    {
        this.width = width;
        this.height = height;

        UpdateSizesAndPositions();
    }

    public void SetWidth(float width)
    {
        SetSize(width, height);
    }

    public void SetHeight(float height)
    {
        SetSize(width, height);
    }

    /// <summary>
    /// Adds the left and right widths and the top and bottom heights of the border pieces. Inner
    /// 100x50 with 12-unit sides and an 8-unit top and bottom gives a 124x66 frame.
    /// </summary>
    public void SetInnerSize(float width, float height)
    {
        SetSize(width + left.width + right.width, height + top.height + bottom.height);
    }

    public void SetInnerWidth(float width)
    {
        SetSize(width + left.width + right.width, height);
    }

    public void SetInnerHeight(float height)
    {
        SetSize(width, height + top.height + bottom.height);
    }

    public void ResetSize()
    {
        leftTop.ResetSize();
        top.ResetSize();
        rightTop.ResetSize();
        left.ResetSize();
        center.ResetSize();
        right.ResetSize();
        leftBottom.ResetSize();
        bottom.ResetSize();
        rightBottom.ResetSize();
    }
    
    /// <summary>
    /// Starts from natural sizes so that each pass ignores the previous stretch. Layout is around
    /// the local origin, with x from -width/2 to width/2 and y from -height/2 to height/2. Corners
    /// keep their natural size and sit flush in their corners.
    /// </summary>
    public void UpdateSizesAndPositions()
    {

        ResetSize();

        float verticalLeft = 0;
        float verticalRight = 0;

        leftTop.SetPosition(
            -this.width / 2f + leftTop.width / 2f,
            this.height / 2f - leftTop.height / 2f, 0);
        float left_top_width = leftTop.width;
        float left_top_height = leftTop.height;

        rightTop.SetPosition(
            this.width / 2f - rightTop.width / 2f,
            this.height / 2f - rightTop.height / 2f, 0);
        float right_top_width = rightTop.width;
        float right_top_height = rightTop.height;


        // Fills and centers the gap between the top corners: width 100 with corners 10 and 20 wide
        // gives a 70-wide piece at x = -5.
        top.SetWidth(this.width - left_top_width - right_top_width);

        top.SetPosition((left_top_width - right_top_width) / 2f, this.height / 2f - top.height / 2, 0);

        float top_height = top.height;

        leftBottom.SetPosition(
            -this.width / 2f + leftBottom.width / 2f,
            -this.height / 2f + leftBottom.height / 2f, 0);
        float left_bottom_width = leftBottom.width;
        float left_bottom_height = leftBottom.height;

        rightBottom.SetPosition(
            this.width / 2f - rightBottom.width / 2f,
            -this.height / 2f + rightBottom.height / 2f, 0);
        float right_bottom_width = rightBottom.width;
        float right_bottom_height = rightBottom.height;

        bottom.SetWidth(this.width - left_bottom_width - right_bottom_width);
        bottom.SetPosition((left_bottom_width - right_bottom_width) / 2f, -this.height / 2f + bottom.height / 2, 0);

        float bottom_height = bottom.height;
        // verticalLeft becomes the inset above the left side and verticalRight the inset below it.
        // Each is the corner's height, or the edge's height when that corner is empty.
        verticalLeft = 0;
        if (left_top_height > 0)
            verticalLeft = left_top_height;
        else if (top_height > 0)
            verticalLeft = top_height;
        verticalRight = 0;
        if (left_bottom_height > 0)
            verticalRight = left_bottom_height;
        else if (bottom_height > 0)
            verticalRight = bottom_height;
        // Height 100, leftTop 20, no leftBottom and bottom 15 give a 65-tall side at y = (15 - 20)
        // / 2 = -2.5.
        float sideHeight = this.height - verticalLeft - verticalRight;

        float left_width = left.width;

        //if no center and borders should scale then fill area between left and right pieces
        if (center.sprite == null && shouldScaleBorders)
            left_width = width / 2;

        left.SetSize(left_width, sideHeight);

        left.SetPosition(-this.width / 2f + left.width / 2f, (verticalRight - verticalLeft) / 2f, 0);
        // Read back after sizing because it may be half the frame width; the center is fitted
        // between these final widths.
        float left_width_new = left.width;

        verticalLeft = 0;
        if (right_top_height > 0)
            verticalLeft = right_top_height;
        else if (top_height > 0)
            verticalLeft = top_height;
        verticalRight = 0;
        if (right_bottom_height > 0)
            verticalRight = right_bottom_height;
        else if (bottom_height > 0)
            verticalRight = bottom_height;
        sideHeight = this.height - verticalLeft - verticalRight;
        float right_width = right.width;
        //if no center and borders should scale then fill area between left and right pieces
        if (center.sprite == null && shouldScaleBorders)
            right_width = width / 2;
        right.SetSize(right_width, sideHeight);
        
        right.SetPosition(this.width / 2f - right.width / 2f, (verticalRight - verticalLeft) / 2f, 0);
        float right_width_new = right.width;

        // The center takes what is left: width 100, sides 10 and 20, top 15 and bottom 5 in height
        // 80 give 70x60 at (-5, -5).
        this.center.SetSize(this.width - left_width_new - right_width_new, this.height - top_height - bottom_height);

        this.center.SetPosition((left_width_new - right_width_new) / 2f, (bottom_height - top_height) / 2f, 0);

    }



    //==========================================================================================
    void DestroyChildren()
    {
        // Goes backwards because DestroyImmediate removes each child at once, which shifts the
        // indices of later children.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

    }

    void OnDestroy()
    {
        // Only drops the reference; the Material itself is not destroyed here.
        if (material != null)
        {
            material = null;
        }
    }
}
