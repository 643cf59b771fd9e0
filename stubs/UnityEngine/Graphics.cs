// Stand-in for the Unity engine's low-level drawing (GL, Graphics, Gizmos): draws nothing; a blit sets the
// active target and the material's source texture, as in the engine.

namespace UnityEngine
{
    public static class GL
    {
        public const int TRIANGLE_STRIP = 5;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadIdentity() { }
        public static void LoadOrtho() { }
        public static void Viewport(Rect pixelRect) { }

        public static void Begin(int mode) { }
        public static void End() { }
        public static void TexCoord2(float x, float y) { }
        public static void Vertex3(float x, float y, float z) { }

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void ClearWithSkybox(bool clearDepth, Camera camera) { }
    }

    public static class Graphics
    {
        // As in the engine, the destination becomes the active target and the source is the material's _MainTex.
        public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null, -1); }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            if (mat != null && source != null) mat.SetTexture("_MainTex", source);
            if (dest != null) dest.Create();
            RenderTexture.active = dest;
        }

        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { DrawMeshNow(mesh, matrix, -1); }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix, int materialIndex) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
