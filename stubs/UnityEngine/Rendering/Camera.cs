// Stand-in for Unity's Camera and RenderSettings: cameras convert between world, viewport and screen
// points for real (perspective and orthographic, view space looking down +Z from the camera transform,
// screen origin bottom-left), find Camera.main and test renderers against their frustums. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        float m_aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        // Width over height of the pixel rect, unless a script has set it.
        public float aspect
        {
            get { return m_aspect > 0 ? m_aspect : pixelHeight > 0 ? pixelRect.width / pixelRect.height : 1f; }
            set { m_aspect = value; }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                float x0 = Mathf.Clamp01(rect.xMin), y0 = Mathf.Clamp01(rect.yMin);
                float x1 = Mathf.Clamp01(rect.xMax), y1 = Mathf.Clamp01(rect.yMax);
                return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
            }
        }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;

        // Enabled cameras on active objects, in the order they were made.
        static List<Camera> Enabled()
        {
            var r = new List<Camera>();
            foreach (var go in GameObject.all)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is Camera cam && !cam.destroyed && cam.enabled) r.Add(cam);
            }
            return r;
        }

        public static Camera[] allCameras => Enabled().ToArray();

        public static Camera main
        {
            get
            {
                foreach (var c in Enabled()) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        static int renderingFrame = -1;
        static List<Camera> rendering;

        // The cameras that render this frame (taken once a frame, for the visibility tests).
        internal static List<Camera> Rendering()
        {
            if (renderingFrame != Time.frameCount || rendering == null || rendering.Exists(c => c.destroyed))
            {
                rendering = Enabled();
                renderingFrame = Time.frameCount;
            }
            return rendering;
        }

        // Unity renders the camera into its target here; nothing is drawn, so the target stays as it was.
        public void Render() { }

        Vector3 ToView(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 FromView(Vector3 view) => transform.position + transform.rotation * view;

        // Half the view's width and height: at one unit of depth (perspective) or in world units (orthographic).
        void HalfSize(out float hx, out float hy)
        {
            hy = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
            hx = hy * aspect;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = ToView(position);
            HalfSize(out float hx, out float hy);
            float d = orthographic ? 1f : v.z;
            return new Vector3(0.5f + 0.5f * v.x / (hx * d), 0.5f + 0.5f * v.y / (hy * d), v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            HalfSize(out float hx, out float hy);
            float d = orthographic ? 1f : position.z;
            return FromView(new Vector3((position.x * 2f - 1f) * hx * d, (position.y * 2f - 1f) * hy * d, position.z));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        // The ray starts on the near plane: from the eye through the point, or straight ahead when orthographic.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, dir);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        // False when the layer is culled or every corner lies beyond one and the same frustum plane.
        internal bool Sees(Vector3[] corners, int layer)
        {
            if ((cullingMask & (1 << layer)) == 0) return false;
            HalfSize(out float hx, out float hy);
            Quaternion toView = Quaternion.Inverse(transform.rotation);
            Vector3 eye = transform.position;
            bool near = true, far = true, left = true, right = true, bottom = true, top = true;
            foreach (var c in corners)
            {
                Vector3 v = toView * (c - eye);
                float sx = orthographic ? hx : hx * v.z, sy = orthographic ? hy : hy * v.z;
                near &= v.z < nearClipPlane; far &= v.z > farClipPlane;
                left &= v.x < -sx; right &= v.x > sx;
                bottom &= v.y < -sy; top &= v.y > sy;
            }
            return !(near || far || left || right || bottom || top);
        }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }
}
