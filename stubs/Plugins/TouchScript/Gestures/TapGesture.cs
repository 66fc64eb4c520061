// Stand-in for TouchScript.Gestures.TapGesture: raises Tapped when the host taps it.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class TapGesture : Gesture
    {
        public event EventHandler<EventArgs> Tapped;

        // HOST: a finger goes down and up at screenPos; the gesture sees it end, then raises Tapped,
        // then the touch manager raises TouchesEnded.
        public void Tap(Vector2 screenPos)
        {
            if (!ReceivesTouches)
            {
                return;
            }
            TouchManagerInstance.Current.BeginTouches(screenPos);
            EndTouchesOnGesture(() =>
            {
                EventHandler<EventArgs> handler = Tapped;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            });
        }
    }
}
