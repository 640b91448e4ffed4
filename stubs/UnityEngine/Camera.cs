// Stand-in for the Unity engine (rendering): Camera. It renders nothing, but keeps its settings and
// converts between world, viewport and screen points with the usual perspective or orthographic
// projection from its transform (scale ignored) and the Screen size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; }

        private Shader m_ReplacementShader;
        private string m_ReplacementTag;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                        return camera;
                }
                return null;
            }
        }

        public static Camera current { get { return null; } }

        public static Camera[] allCameras
        {
            get
            {
                var cameras = new List<Camera>();
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled)
                        cameras.Add(camera);
                }
                return cameras.ToArray();
            }
        }

        public static int allCamerasCount { get { return allCameras.Length; } }

        /// <summary>
        /// Pixel sizes here always come from Screen scaled by rect, even when targetTexture is set;
        /// in Unity a camera that renders into a texture measures its pixel rect in that texture's
        /// pixels.
        /// </summary>
        public int pixelWidth { get { return Math.Max(1, (int)(Screen.width * rect.width)); } }
        public int pixelHeight { get { return Math.Max(1, (int)(Screen.height * rect.height)); } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        /// <summary>
        /// Aspect is only computed here from the pixel size and cannot be set, unlike Unity, where
        /// it can be assigned and then overrides the screen ratio until ResetAspect is called.
        /// </summary>
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>
        /// The shader and tag are only stored, and CopyFrom passes them on; nothing is ever drawn
        /// with them.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            m_ReplacementShader = shader;
            m_ReplacementTag = replacementTag;
        }

        public void ResetReplacementShader()
        {
            m_ReplacementShader = null;
            m_ReplacementTag = null;
        }

        /// <summary>
        /// Render does nothing in this stub, unlike Unity, which renders the camera's view into its
        /// target at once.
        /// </summary>
        public void Render()
        {
        }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            depth = other.depth;
            cullingMask = other.cullingMask;
            eventMask = other.eventMask;
            backgroundColor = other.backgroundColor;
            clearFlags = other.clearFlags;
            rect = other.rect;
            targetTexture = other.targetTexture;
            useOcclusionCulling = other.useOcclusionCulling;
            allowHDR = other.allowHDR;
            m_ReplacementShader = other.m_ReplacementShader;
            m_ReplacementTag = other.m_ReplacementTag;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            return new Vector3(local.x / (half.x * 2f) + 0.5f, local.y / (half.y * 2f) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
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

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        // Half the width and height of the view at the given distance in front of the camera.
        private Vector2 HalfExtents(float distance)
        {
            float halfHeight = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            if (halfHeight == 0f)
                halfHeight = float.Epsilon;
            return new Vector2(halfHeight * aspect, halfHeight);
        }
    }
}
