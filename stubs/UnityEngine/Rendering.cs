// Stand-in for the Unity engine (Camera, renderers, Canvas and placeholder assets), headless.
using System.Text;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (var c in Engine.cameras)
                    if (!c.destroyed && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float HalfW => m_OrthographicSize * aspect;
        /// <summary>
        /// The mapping assumes an orthographic camera with no rotation, while Unity's camera also
        /// applies rotation and, for perspective cameras, the projection.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * 2f * HalfW, c.y + (v.y - 0.5f) * 2f * m_OrthographicSize, c.z + v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / (2f * HalfW) + 0.5f, (p.y - c.y) / (2f * m_OrthographicSize) + 0.5f, p.z - c.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) =>
            ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
    }

    public class Renderer : Component
    {
        public Vector2 size;
        [SerializeField] int m_SortingOrder;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        /// <summary>
        /// The bounds come from the stub's size field and scale, not from mesh or sprite data as in
        /// Unity.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y), 0));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value; }
    }

    // Marks a UI root (and the group containers under it): Host.Show prints what is under it.
    public sealed class Canvas : Behaviour, INeedsRect { }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text ?? ""; }
        internal TextAsset(byte[] bytes) { text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
        public string text { get; }
        public override string ToString() => text;
    }

    public class AudioClip : Object
    {
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// This ignores the camera and rotation and always returns true, whereas Unity returns
        /// false when the point misses the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.position, s = rect.lossyScale;
            localPoint = new Vector2(s.x != 0 ? (screenPoint.x - p.x) / s.x : 0, s.y != 0 ? (screenPoint.y - p.y) / s.y : 0);
            return true;
        }
    }
}
