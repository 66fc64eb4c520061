// Stand-in for UnityEngine.FullScreenMovieScalingMode: the mode src passes.
namespace UnityEngine
{
    public enum FullScreenMovieScalingMode
    {
        AspectFit = 1,
    }
}
