// Stand-in for TouchScript.Gestures.Gesture: base of the gesture components. Gestures are driven
// by their HOST methods (there is no hit testing); a gesture on an inactive or disabled component
// ignores them, as a hidden gesture gets no touches.
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Gestures
{
    public abstract class Gesture : MonoBehaviour
    {
        // The centre of the fingers that are down, else where the last fingers were lifted
        // (NaN before any touch, as TouchScript's invalid position).
        public virtual Vector2 ScreenPosition
        {
            get { return TouchManagerInstance.Current.CurrentPosition; }
        }

        protected virtual void touchesEnded(IList<TouchPoint> touches)
        {
        }

        internal bool ReceivesTouches
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        internal void EndTouchesOnGesture(System.Action afterEnded)
        {
            TouchManagerInstance.Current.EndTouches(ended =>
            {
                touchesEnded(ended);
                if (afterEnded != null)
                {
                    afterEnded();
                }
            });
        }
    }
}
