// Stand-in for TouchScript.Gestures.TransformGestureBase: a drag or pinch that the host drives with
// BeginTransform / Transform / EndTransform. The first step raises TransformStarted and Transformed,
// later steps Transformed, lifting the fingers TransformCompleted; the gesture sees each step before
// the touch manager's own TouchesMoved / TouchesEnded listeners.
using System;
using System.Collections.Generic;
using TouchScript.Layers;
using UnityEngine;

namespace TouchScript.Gestures
{
    public abstract class TransformGestureBase : Gesture
    {
        private readonly ProjectionParams projectionParams = new ProjectionParams();
        private bool transforming;

        public event EventHandler<EventArgs> TransformStarted;

        public event EventHandler<EventArgs> Transformed;

        public event EventHandler<EventArgs> TransformCompleted;

        // The step's translation: with one finger what doOnePointTranslation makes of the finger's
        // screen move, with more the screen move itself.
        public Vector3 DeltaPosition { get; private set; }

        public float DeltaScale { get; private set; } = 1f;

        // HOST: touchCount fingers go down at screenPos on this gesture.
        public void BeginTransform(Vector2 screenPos, int touchCount)
        {
            if (!ReceivesTouches)
            {
                return;
            }
            Vector2[] positions = new Vector2[Math.Max(1, touchCount)];
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = screenPos;
            }
            TouchManagerInstance.Current.BeginTouches(positions);
            transforming = false;
        }

        // HOST: the fingers move by deltaPos (screen pixels) and the step's scale change is
        // deltaScale. Without a BeginTransform, fingers first go down where the gesture last was
        // (one finger when deltaScale is 1, else two).
        public void Transform(Vector3 deltaPos, float deltaScale)
        {
            if (!ReceivesTouches)
            {
                return;
            }
            if (TouchManagerInstance.Current.NumberOfTouches == 0)
            {
                Vector2 start = ScreenPosition;
                if (float.IsNaN(start.x) || float.IsNaN(start.y))
                {
                    start = Vector2.zero;
                }
                BeginTransform(start, Mathf.Approximately(deltaScale, 1f) ? 1 : 2);
            }
            TouchManagerInstance manager = TouchManagerInstance.Current;
            IList<TouchPoint> active = manager.ActiveTouches;
            Vector2 move = deltaPos;
            Vector2 oldScreenPos = ScreenPosition;
            Vector2[] positions = new Vector2[active.Count];
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = active[i].Position + move;
            }
            manager.MoveTouches(positions, moved =>
            {
                DeltaPosition = active.Count == 1
                    ? doOnePointTranslation(oldScreenPos, oldScreenPos + move, projectionParams)
                    : deltaPos;
                DeltaScale = deltaScale;
                if (!transforming)
                {
                    transforming = true;
                    Raise(TransformStarted);
                }
                Raise(Transformed);
            });
        }

        // HOST: the fingers are lifted.
        public void EndTransform()
        {
            if (TouchManagerInstance.Current.NumberOfTouches == 0)
            {
                return;
            }
            EndTouchesOnGesture(null);
        }

        // The translation for a one-finger move. Nothing is projected into the scene here: the
        // result is the screen move.
        protected virtual Vector3 doOnePointTranslation(Vector2 oldScreenPos, Vector2 newScreenPos, ProjectionParams projectionParams)
        {
            return newScreenPos - oldScreenPos;
        }

        protected override void touchesEnded(IList<TouchPoint> touches)
        {
            base.touchesEnded(touches);
            if (!transforming)
            {
                return;
            }
            transforming = false;
            DeltaPosition = Vector3.zero;
            DeltaScale = 1f;
            Raise(TransformCompleted);
        }

        private void Raise(EventHandler<EventArgs> handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
