// Stand-in for UnityEngine.Application: data paths from settings (environment variables
// GENIE_DATA_PATH and GENIE_STREAMING_ASSETS), app identity, OpenURL and Quit recorded for the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // HOST: the URLs passed to OpenURL, in order.
        public static readonly List<string> OpenedUrls = new List<string>();

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GENIE_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "GenieData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GENIE_STREAMING_ASSETS");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
                return path;
            }
        }

        /// <summary>
        /// Fixed values in this stub; in Unity the identifier and version come from the player
        /// settings, isEditor is true in the editor, and isPlaying is false outside play mode.
        /// </summary>
        public static string bundleIdentifier => "com.genie.app";

        public static string version => "1.0";

        public static bool isEditor => false;

        public static bool isPlaying => true;

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) => OpenedUrls.Add(url);

        public static void Quit() => PlayerLoop.QuitRequested = true;
    }
}
