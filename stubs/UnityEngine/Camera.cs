// Stand-in for the Unity engine's Camera: keeps its settings and does the projection math from its transform
// and the screen (or target texture) size; draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public struct RenderBuffer
    {
        internal RenderTexture owner;
        internal bool depth;
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float fov { get => fieldOfView; set => fieldOfView = value; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float near { get => nearClipPlane; set => nearClipPlane = value; }
        public float farClipPlane { get; set; } = 1000f;
        public float far { get => farClipPlane; set => farClipPlane = value; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        internal RenderBuffer colorTarget, depthTarget;

        public static Camera main
        {
            get { foreach (Camera c in allCameras) if (c.gameObject.tag == "MainCamera") return c; return null; }
        }

        // The enabled cameras on active objects, by depth.
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
                }
                list.Sort((a, b) => a.depth.CompareTo(b.depth));
                return list.ToArray();
            }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }
        public float pixelWidth => pixelRect.width;
        public float pixelHeight => pixelRect.height;
        /// <summary>
        /// aspect is read-only here, always pixelWidth over pixelHeight (1 when the height is 0);
        /// in Unity it can also be set.
        /// </summary>
        public float aspect => pixelHeight > 0f ? pixelWidth / pixelHeight : 1f;

        // World to camera space: the camera looks down -z there, as in the engine.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Transform t = transform;
                Vector3 p = t.position, r = t.right, u = t.up, f = t.forward;
                var m = new Matrix4x4();
                m.SetRow(0, new Vector4(r.x, r.y, r.z, -Vector3.Dot(r, p)));
                m.SetRow(1, new Vector4(u.x, u.y, u.z, -Vector3.Dot(u, p)));
                m.SetRow(2, new Vector4(-f.x, -f.y, -f.z, Vector3.Dot(f, p)));
                m.SetRow(3, new Vector4(0f, 0f, 0f, 1f));
                return m;
            }
        }

        // Half the view's height and width at distance z in front of the camera.
        private Vector2 HalfExtents(float z)
        {
            float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 e = HalfExtents(l.z);
            if (e.y == 0f) return new Vector3(0.5f, 0.5f, l.z);
            return new Vector3(0.5f + 0.5f * l.x / e.x, 0.5f + 0.5f * l.y / e.y, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 e = HalfExtents(position.z);
            Vector3 l = new Vector3((position.x - 0.5f) * 2f * e.x, (position.y - 0.5f) * 2f * e.y, position.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width > 0f ? (position.x - r.x) / r.width : 0f, r.height > 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        // From the near plane through the point, away from the camera.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 a = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 b = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(a, b - a);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            orthographic = other.orthographic; orthographicSize = other.orthographicSize; depth = other.depth;
            cullingMask = other.cullingMask; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture; rect = other.rect;
            colorTarget = other.colorTarget; depthTarget = other.depthTarget;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }

        public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer)
        {
            colorTarget = colorBuffer; depthTarget = depthBuffer;
        }

        // Nothing is drawn; as in the engine, rendering into a target texture creates it.
        public void Render() { if (targetTexture != null) targetTexture.Create(); }
    }
}
