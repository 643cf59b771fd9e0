// Stand-in for the Unity engine's Material and Shader: keep their properties by name, draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();
        private static readonly HashSet<string> Keywords = new HashSet<string>();
        internal static readonly Dictionary<string, object> Globals = new Dictionary<string, object>();

        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        // Shaders are art: a name gives the same placeholder shader each time.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // In this stub any non-null name yields a shader, and the same one each time until
            // Reset. Unity's Shader.Find returns null for a name that matches no shader in the
            // build.
            if (!Found.TryGetValue(name, out Shader s)) Found[name] = s = new Shader { name = name };
            return s;
        }

        public static void EnableKeyword(string keyword) { Keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { Keywords.Remove(keyword); }
        public static void SetGlobalColor(string propertyName, Color color) { Globals[propertyName] = color; }
        public static void SetGlobalFloat(string propertyName, float value) { Globals[propertyName] = value; }
        public static void SetGlobalTexture(string propertyName, Texture tex) { Globals[propertyName] = tex; }
        public static void SetGlobalVector(string propertyName, Vector4 vec) { Globals[propertyName] = vec; }

        // The global shader state of a new run: no keyword, no global property, no LOD limit.
        internal static void Reset()
        {
            Found.Clear();
            Keywords.Clear();
            Globals.Clear();
            globalMaximumLOD = int.MaxValue;
        }
    }

    public class Material : Object
    {
        // The properties, with the Material they belong to: a copy (Instantiate) makes its own.
        private sealed class Props { internal Material owner; internal readonly Dictionary<string, object> map = new Dictionary<string, object>(); }
        private Props _p;
        private Dictionary<string, object> _props
        {
            get
            {
                if (_p == null || !ReferenceEquals(_p.owner, this))
                {
                    var n = new Props { owner = this };
                    if (_p != null) foreach (var kv in _p.map) n.map[kv.Key] = kv.Value;
                    _p = n;
                }
                return _p.map;
            }
        }

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; CopyPropertiesFromMaterial(source); }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public string[] shaderKeywords { get; set; } = new string[0];
        /// <summary>
        /// Fixed at one in this stub, so SetPass accepts only pass 0. Unity gives the number of
        /// passes in the material's shader.
        /// </summary>
        public int passCount => 1;
        internal int lastPass = -1;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        private T Get<T>(string key, T fallback) { return _props.TryGetValue(key, out object v) && v is T t ? t : fallback; }

        // A property exists once it has been given a value (placeholder shaders list none).
        public bool HasProperty(string propertyName) { return _props.ContainsKey(propertyName); }

        public void SetColor(string propertyName, Color color) { _props[propertyName] = color; }
        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public void SetFloat(string propertyName, float value) { _props[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public void SetVector(string propertyName, Vector4 vector) { _props[propertyName] = vector; }
        public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
        public void SetMatrix(string propertyName, Matrix4x4 matrix) { _props[propertyName] = matrix; }
        public void SetTexture(string propertyName, Texture texture) { _props[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { _props[propertyName + "_ST.offset"] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST.offset", Vector2.zero); }
        public void SetTextureScale(string propertyName, Vector2 scale) { _props[propertyName + "_ST.scale"] = scale; }
        public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "_ST.scale", Vector2.one); }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            shader = mat.shader; renderQueue = mat.renderQueue; shaderKeywords = (string[])mat.shaderKeywords?.Clone();
            _props.Clear();
            foreach (var kv in mat._props) _props[kv.Key] = kv.Value;
        }

        // Blends the colors, floats and vectors of two materials; other properties come from the nearer one.
        public void Lerp(Material start, Material end, float t)
        {
            t = Mathf.Clamp01(t);
            CopyPropertiesFromMaterial(t < 0.5f ? start : end);
            foreach (var kv in new List<KeyValuePair<string, object>>(start._props))
            {
                if (!end._props.TryGetValue(kv.Key, out object e)) continue;
                if (kv.Value is Color c && e is Color ce) _props[kv.Key] = Color.Lerp(c, ce, t);
                else if (kv.Value is float f && e is float fe) _props[kv.Key] = Mathf.Lerp(f, fe, t);
                else if (kv.Value is Vector4 v && e is Vector4 ve) _props[kv.Key] = Vector4.Lerp(v, ve, t);
                else if (kv.Value is Vector2 w && e is Vector2 we) _props[kv.Key] = Vector2.Lerp(w, we, t);
            }
        }

        // Nothing is drawn; the pass chosen is kept for the next draw call.
        public bool SetPass(int pass) { if (pass < 0 || pass >= passCount) return false; lastPass = pass; return true; }
    }
}
