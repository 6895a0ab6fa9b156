// Stand-in for Unity's Camera, Canvas and RectTransformUtility (engine host, not rebuilt): projections done with plain maths from the camera's transform and the Screen size; nothing renders.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceCamera = 1 }

    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        const float NearClipPlane = 0.3f;

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        // The first enabled camera tagged "MainCamera", as in Unity.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Perspective projection from the camera's transform; the screen is Screen.width x Screen.height pixels.
        float HalfHeight(float depth) => Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * depth;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hh = HalfHeight(local.z);
            if (hh == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + local.x / (hh * aspect) * 0.5f, 0.5f + local.y / hh * 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // A ray from the camera through the screen point, starting on the near plane.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float vx = Screen.width > 0 ? position.x / Screen.width : 0.5f, vy = Screen.height > 0 ? position.y / Screen.height : 0.5f;
            float hh = HalfHeight(NearClipPlane);
            var local = new Vector3((vx - 0.5f) * 2f * hh * aspect, (vy - 0.5f) * 2f * hh, NearClipPlane);
            Vector3 near = transform.position + transform.rotation * local;
            return new Ray(near, near - transform.position);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] Camera m_WorldCamera;
        [SerializeField] int m_SortingOrder;
        [SerializeField] float m_PlaneDistance = 100f;
        [SerializeField] float m_ScaleFactor = 1f;

        public RenderMode renderMode => m_RenderMode;
        public Camera worldCamera => m_WorldCamera;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public float planeDistance { get => m_PlaneDistance; set => m_PlaneDistance = value; }
        public float scaleFactor => m_ScaleFactor;

        // Nothing is laid out or drawn.
        public static void ForceUpdateCanvases() { }
    }

    public static class RectTransformUtility
    {
        // Screen point to the rect's local space: overlay (no camera) takes screen = world;
        // with a camera, the screen ray is cut with the rect's plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, 0f);
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                Vector3 normal = rect.rotation * Vector3.back;
                float denom = Vector3.Dot(normal, ray.direction);
                if (Mathf.Abs(denom) < 1e-6f) return false;
                float d = Vector3.Dot(normal, rect.position - ray.origin) / denom;
                if (d < 0f) return false;
                world = ray.GetPoint(d);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
