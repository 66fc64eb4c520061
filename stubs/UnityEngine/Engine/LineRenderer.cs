// Stand-in for UnityEngine.LineRenderer: the line's points and widths as plain state; no drawing.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        [SerializeField] float m_StartWidth = 1f;
        [SerializeField] float m_EndWidth = 1f;
        [SerializeField] bool m_UseWorldSpace = true;

        // Unity 5.5's name for positionCount.
        public int numPositions
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, value);
        }

        public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }

        public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }

        public bool useWorldSpace { get => m_UseWorldSpace; set => m_UseWorldSpace = value; }

        public void SetPositions(Vector3[] points)
        {
            Array.Copy(points, m_Positions, Math.Min(points.Length, m_Positions.Length));
        }
    }
}
