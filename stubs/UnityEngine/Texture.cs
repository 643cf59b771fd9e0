// Stand-in for the Unity engine's textures (Texture, Texture2D, RenderTexture): keep size, settings and pixels in memory, draw nothing.
namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, Default = 7 }

    public class Texture : Object
    {
        // A placeholder texture (art) is 1 x 1.
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            this.width = width; this.height = height; this.format = format;
            _pixels = new Color[width * height];
        }

        public TextureFormat format { get; private set; }

        public void SetPixel(int x, int y, Color color)
        {
            // Coordinates outside the texture are ignored here, whereas Unity clamps or repeats
            // them according to wrapMode.
            if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color;
        }
        public Color[] GetPixels() { return (Color[])_pixels.Clone(); }

        // Nothing is uploaded.
        public void Apply() { Apply(true, false); }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
    }

    public class RenderTexture : Texture
    {
        private bool _created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }

        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }

        public RenderBuffer colorBuffer => new RenderBuffer { owner = this };
        public RenderBuffer depthBuffer => new RenderBuffer { owner = this, depth = true };

        /// <summary>
        /// Only a flag is set, and no render surface exists, so nothing drawn to this texture has
        /// pixels.
        /// </summary>
        public bool Create() { _created = true; return true; }
        public void Release() { _created = false; if (active == this) active = null; }
        public bool IsCreated() { return _created; }
        public void DiscardContents() { }
    }
}
