// Stand-in for UnityEngine.UI.Extensions.UILineRenderer: a UI graphic drawing a polyline through
// Points. Nothing is drawn; the points and the thickness are kept.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] private Vector2[] m_points = new Vector2[0];
        [SerializeField] private float lineThickness = 2f;

        public Vector2[] Points
        {
            get { return m_points; }
            set
            {
                m_points = value;
                SetVerticesDirty();
            }
        }

        public float LineThickness
        {
            get { return lineThickness; }
            set
            {
                lineThickness = value;
                SetVerticesDirty();
            }
        }
    }
}
