// Stand-in for UnityEngine.WebCamDevice: a camera's name and facing.
namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }

        public bool isFrontFacing { get; internal set; }
    }
}
