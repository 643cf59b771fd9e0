// Stand-in for the Unity engine's low-level drawing (GL, Graphics, Gizmos): keeps the state the calls set
// (matrix stack, viewport, active target, colors) and counts the primitives; draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GL
    {
        public const int LINES = 1, TRIANGLES = 4, TRIANGLE_STRIP = 5, QUADS = 7;

        private static readonly Stack<Matrix4x4> Matrices = new Stack<Matrix4x4>();
        internal static Matrix4x4 modelview = Matrix4x4.identity;
        internal static Rect viewport;
        internal static Color clearColor;
        internal static int mode = -1, vertices;
        internal static Vector2 texCoord;

        public static void PushMatrix() { Matrices.Push(modelview); }
        public static void PopMatrix() { if (Matrices.Count > 0) modelview = Matrices.Pop(); }
        public static void LoadIdentity() { modelview = Matrix4x4.identity; }
        // The orthographic view: (0,0) to (1,1) over the viewport.
        public static void LoadOrtho() { modelview = Matrix4x4.identity; }
        public static void Viewport(Rect pixelRect) { viewport = pixelRect; }

        public static void Begin(int mode) { GL.mode = mode; vertices = 0; }
        public static void End() { mode = -1; }
        public static void TexCoord2(float x, float y) { texCoord = new Vector2(x, y); }
        public static void Vertex3(float x, float y, float z) { if (mode >= 0) vertices++; }

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { if (clearColor) GL.clearColor = backgroundColor; }
        public static void ClearWithSkybox(bool clearDepth, Camera camera) { clearColor = camera != null ? camera.backgroundColor : clearColor; }
    }

    public static class Graphics
    {
        internal static int meshDraws;

        // As in the engine, the destination becomes the active target and the source is the material's _MainTex.
        public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null, -1); }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            if (mat != null && source != null) mat.SetTexture("_MainTex", source);
            if (dest != null) dest.Create();
            RenderTexture.active = dest;
        }

        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { DrawMeshNow(mesh, matrix, -1); }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix, int materialIndex) { if (mesh != null) meshDraws++; }
    }

    public static class Gizmos
    {
        internal static int shapes;
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { shapes++; }
        public static void DrawCube(Vector3 center, Vector3 size) { shapes++; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { shapes++; }
        public static void DrawSphere(Vector3 center, float radius) { shapes++; }
        public static void DrawWireSphere(Vector3 center, float radius) { shapes++; }
    }
}
