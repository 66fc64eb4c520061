// Stand-in for UnityEngine.Canvas: the root of a UI tree. Plain state (nothing is drawn);
// pixelRect is the screen, or the world camera's pixel rectangle when the canvas renders through one.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private float m_ScaleFactor = 1f;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }

        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }

        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; } }

        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; } }

        public Rect pixelRect
        {
            get
            {
                if (m_RenderMode != RenderMode.ScreenSpaceOverlay && m_Camera != null)
                {
                    return m_Camera.pixelRect;
                }
                return new Rect(0f, 0f, Screen.width, Screen.height);
            }
        }
    }
}
