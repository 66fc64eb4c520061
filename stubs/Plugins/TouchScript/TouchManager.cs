// Stand-in for TouchScript.TouchManager: the static entry to the one touch manager.
namespace TouchScript
{
    public static class TouchManager
    {
        public static ITouchManager Instance
        {
            get { return TouchManagerInstance.Current; }
        }
    }
}
