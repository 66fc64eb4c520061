// Stand-in for TouchScript.TouchManagerInstance: the touch manager behind TouchManager.Instance.
// There is no touch screen: the host (the Player, the tests, or a gesture's HOST method) puts
// fingers down, moves them and lifts them, and the manager raises its events as TouchScript does.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace TouchScript
{
    public class TouchManagerInstance : ITouchManager
    {
        private static TouchManagerInstance current;

        private readonly List<TouchPoint> touches = new List<TouchPoint>();

        // Where the last fingers were lifted; gestures report it while no finger is down.
        private Vector2 lastPosition = new Vector2(float.NaN, float.NaN);

        internal TouchManagerInstance()
        {
        }

        internal static TouchManagerInstance Current
        {
            get
            {
                if (current == null)
                {
                    current = new TouchManagerInstance();
                }
                return current;
            }
        }

        public event EventHandler<TouchEventArgs> TouchesMoved;

        public event EventHandler<TouchEventArgs> TouchesEnded;

        public int NumberOfTouches
        {
            get { return touches.Count; }
        }

        public IList<TouchPoint> ActiveTouches
        {
            get { return new ReadOnlyCollection<TouchPoint>(touches.ToArray()); }
        }

        // The centre of the fingers that are down, else where the last ones were lifted.
        internal Vector2 CurrentPosition
        {
            get
            {
                if (touches.Count == 0)
                {
                    return lastPosition;
                }
                Vector2 sum = Vector2.zero;
                foreach (TouchPoint touch in touches)
                {
                    sum += touch.Position;
                }
                return sum / touches.Count;
            }
        }

        // HOST: fingers go down at these screen positions (after any that are already down).
        public void BeginTouches(params Vector2[] positions)
        {
            foreach (Vector2 position in positions)
            {
                touches.Add(new TouchPoint(position));
            }
        }

        // HOST: the fingers that are down move to these positions (the first finger to the first
        // position, and so on); raises TouchesMoved with the fingers that moved.
        public void MoveTouches(params Vector2[] positions)
        {
            MoveTouches(positions, null);
        }

        // HOST: every finger is lifted; raises TouchesEnded with them.
        public void EndTouches()
        {
            EndTouches(null);
        }

        // Gestures see the change before the other listeners, as TouchScript's gesture manager does.
        internal void MoveTouches(Vector2[] positions, Action<IList<TouchPoint>> gestureStep)
        {
            List<TouchPoint> moved = new List<TouchPoint>();
            for (int i = 0; i < positions.Length && i < touches.Count; i++)
            {
                touches[i].PreviousPosition = touches[i].Position;
                touches[i].Position = positions[i];
                moved.Add(touches[i]);
            }
            if (moved.Count == 0)
            {
                return;
            }
            if (gestureStep != null)
            {
                gestureStep(moved);
            }
            EventHandler<TouchEventArgs> handler = TouchesMoved;
            if (handler != null)
            {
                handler(this, new TouchEventArgs(moved.AsReadOnly()));
            }
        }

        internal void EndTouches(Action<IList<TouchPoint>> gestureStep)
        {
            if (touches.Count == 0)
            {
                return;
            }
            lastPosition = CurrentPosition;
            List<TouchPoint> ended = new List<TouchPoint>(touches);
            touches.Clear();
            if (gestureStep != null)
            {
                gestureStep(ended);
            }
            EventHandler<TouchEventArgs> handler = TouchesEnded;
            if (handler != null)
            {
                handler(this, new TouchEventArgs(ended.AsReadOnly()));
            }
        }
    }
}
