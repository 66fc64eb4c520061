// Stand-in for UnityEngine.Caching: the asset bundle cache, always ready; a bundle version counts as
// cached once WWW.LoadFromCacheOrDownload has loaded it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Caching
    {
        static readonly HashSet<string> cached = new HashSet<string>();

        public static bool ready => true;

        public static bool IsVersionCached(string url, int version)
        {
            lock (cached)
                return cached.Contains(version + " " + url);
        }

        internal static void MarkCached(string url, int version)
        {
            lock (cached)
                cached.Add(version + " " + url);
        }
    }
}
