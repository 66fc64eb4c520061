// Stand-in for UnityEngine.FullScreenMovieControlMode: the mode src passes.
namespace UnityEngine
{
    public enum FullScreenMovieControlMode
    {
        Full = 0,
    }
}
