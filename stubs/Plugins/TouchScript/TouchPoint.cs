// Stand-in for TouchScript.TouchPoint: one finger on the screen, with its current and previous position.
using UnityEngine;

namespace TouchScript
{
    public class TouchPoint
    {
        internal TouchPoint(Vector2 position)
        {
            Position = position;
            PreviousPosition = position;
        }

        public Vector2 Position { get; internal set; }

        public Vector2 PreviousPosition { get; internal set; }
    }
}
