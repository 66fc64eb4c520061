// Stand-in for TouchScript.ITouchManager (TouchScript 8.x): the touch manager's public face as src uses it.
using System;
using System.Collections.Generic;

namespace TouchScript
{
    public interface ITouchManager
    {
        int NumberOfTouches { get; }

        IList<TouchPoint> ActiveTouches { get; }

        event EventHandler<TouchEventArgs> TouchesMoved;

        event EventHandler<TouchEventArgs> TouchesEnded;
    }
}
