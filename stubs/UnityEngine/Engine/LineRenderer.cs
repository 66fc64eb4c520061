// Stand-in for UnityEngine.LineRenderer: the line's points and widths as plain state; no drawing.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        // Unity 5.5's name for positionCount.
        public int numPositions
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public float startWidth { get; set; } = 1f;

        public float endWidth { get; set; } = 1f;

        public bool useWorldSpace { get; set; } = true;

        public void SetPositions(Vector3[] points)
        {
            Array.Copy(points, positions, Math.Min(points.Length, positions.Length));
        }
    }
}
