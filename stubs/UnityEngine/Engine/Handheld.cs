// Stand-in for UnityEngine.Handheld: full-screen movies are not played; their URLs are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Handheld
    {
        // HOST: the URLs passed to PlayFullScreenMovie, in order.
        public static readonly List<string> PlayedMovies = new List<string>();

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            PlayedMovies.Add(path);
            return true;
        }
    }
}
