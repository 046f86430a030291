// Stand-in for UnityEngine.Camera's view: aspect from the screen, screen/viewport/world conversions and picking rays for orthographic and perspective cameras; Render fills the target texture with the background colour.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1 }

    public partial class Camera
    {
        private float? _aspect;

        /// <summary>The camera being rendered (only while Render runs); null otherwise, as outside the engine's render callbacks.</summary>
        public static Camera current { get; private set; }

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public DepthTextureMode depthTextureMode { get; set; }
        public bool clearStencilAfterLightingPass { get; set; }
        public RenderTexture targetTexture { get; set; }

        // The normalised part of the screen (or target texture) the camera covers.
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        // Width over height of the pixel rect unless set.
        public float aspect
        {
            get { if (_aspect.HasValue) return _aspect.Value; var r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
            set { _aspect = value; }
        }

        // Half the view's height and width at a distance along the view direction.
        private Vector2 HalfSize(float distance)
        {
            var h = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var half = HalfSize(position.z);
            var local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        // From the near plane: along the view direction for orthographic cameras, away from the eye for perspective ones.
        public Ray ViewportPointToRay(Vector3 position)
        {
            var origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // Nothing is drawn: the target is cleared as the clear flags say.
        public void Render()
        {
            current = this;
            try
            {
                if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox))
                    targetTexture.Fill(backgroundColor);
            }
            finally { current = null; }
        }
    }
}
