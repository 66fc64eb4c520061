// Stand-in for TouchScript.TouchEventArgs: the touches a touch-manager event is about.
using System;
using System.Collections.Generic;

namespace TouchScript
{
    public class TouchEventArgs : EventArgs
    {
        internal TouchEventArgs(IList<TouchPoint> touches)
        {
            Touches = touches;
        }

        public IList<TouchPoint> Touches { get; private set; }
    }
}
