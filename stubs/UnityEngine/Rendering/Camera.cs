// Stand-in for UnityEngine.Camera and CameraClearFlags (Unity's core module): the lookup of cameras
// (main, allCameras), the viewport on the screen or target texture, and the orthographic and perspective
// projections between world, viewport and screen space worked out from the camera's Transform.
// Camera space is Unity's: x right, y up, looking down +z in the Transform's rotation; the z of a
// projected point is its distance in world units in front of the camera.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        private Rect _rect = new Rect(0f, 0f, 1f, 1f);
        private float _aspect = -1f;
        private Shader _replacementShader;
        private string _replacementTag;

        public static Camera current { get; internal set; }

        // The first enabled camera tagged "MainCamera".
        public static Camera main => Enabled().FirstOrDefault(camera => camera.CompareTag("MainCamera"));

        public static Camera[] allCameras => Enabled().ToArray();

        public static int allCamerasCount => Enabled().Count();

        // Cameras that are enabled on active GameObjects, in creation order.
        private static IEnumerable<Camera> Enabled()
        {
            return FindObjectsOfType<Camera>().Where(camera => camera.isActiveAndEnabled);
        }

        // ---- settings ----

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        // Vertical field of view in degrees.
        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public float depth { get; set; }

        public int cullingMask { get; set; } = -1;

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);

        public RenderTexture targetTexture { get; set; }

        // Width over height: the viewport's unless set; ResetAspect goes back to the viewport's.
        public float aspect
        {
            get => _aspect > 0f ? _aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f);
            set => _aspect = value;
        }

        public void ResetAspect() => _aspect = -1f;

        // The viewport on the target, normalized (0..1).
        public Rect rect
        {
            get => _rect;
            set => _rect = value;
        }

        // The viewport in pixels of the target (the target texture, or the screen).
        public Rect pixelRect
        {
            get
            {
                float width = TargetWidth;
                float height = TargetHeight;
                float xMin = Mathf.Clamp01(_rect.xMin);
                float yMin = Mathf.Clamp01(_rect.yMin);
                float xMax = Mathf.Clamp01(_rect.xMax);
                float yMax = Mathf.Clamp01(_rect.yMax);
                return new Rect(xMin * width, yMin * height, (xMax - xMin) * width, (yMax - yMin) * height);
            }
            set
            {
                float width = TargetWidth;
                float height = TargetHeight;
                _rect = new Rect(value.x / width, value.y / height, value.width / width, value.height / height);
            }
        }

        public int pixelWidth => (int)pixelRect.width;

        public int pixelHeight => (int)pixelRect.height;

        private float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;

        private float TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;

        // ---- replacement shaders (kept; nothing renders here) ----

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            _replacementShader = shader;
            _replacementTag = replacementTag;
        }

        public void ResetReplacementShader()
        {
            _replacementShader = null;
            _replacementTag = null;
        }

        // ---- matrices ----

        // World to camera space, OpenGL convention (the camera looks down -z), as Unity gives it.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 cameraToWorld = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * cameraToWorld.inverse;
            }
        }

        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (orthographic)
                {
                    float halfHeight = orthographicSize;
                    float halfWidth = halfHeight * aspect;
                    return Matrix4x4.Ortho(-halfWidth, halfWidth, -halfHeight, halfHeight, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
        }

        // ---- projections ----

        // Half the view's size at distance z in front of the camera.
        private Vector2 HalfExtents(float z)
        {
            float halfHeight = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            return new Vector3(local.x / (2f * half.x) + 0.5f, local.y / (2f * half.y) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            var local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect pixels = pixelRect;
            return new Vector3(pixels.x + position.x * pixels.width, pixels.y + position.y * pixels.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect pixels = pixelRect;
            return new Vector3((position.x - pixels.x) / pixels.width, (position.y - pixels.y) / pixels.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        // From the near plane through the point: along the view direction when orthographic, away from
        // the camera's position when perspective.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }
}
