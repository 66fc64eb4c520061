// Stand-in for UnityEngine.WWW: a yieldable download. http(s) URLs make a real GET (through
// UnityWebRequest); file:// URLs and plain file paths read the file; LoadFromCacheOrDownload gives the
// AssetBundle placeholder at once.
using System;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        // Characters that EscapeURL always escapes, besides controls, space and non-ASCII.
        const string Reserved = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

        readonly UnityWebRequest request;
        readonly DownloadHandler fileData;
        readonly string fileError;
        readonly AssetBundle bundle;

        public WWW(string url)
        {
            if (IsFile(url))
            {
                fileData = new DownloadHandler();
                string path = FilePath(url);
                try
                {
                    fileData.SetData(File.ReadAllBytes(path));
                }
                catch (Exception)
                {
                    fileError = "Couldn't open file " + path;
                }
            }
            else
            {
                request = UnityWebRequest.Get(url);
                request.Send();
            }
        }

        WWW(AssetBundle bundle)
        {
            this.bundle = bundle;
            fileData = new DownloadHandler();
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            Caching.MarkCached(url, version);
            return new WWW(new AssetBundle(url));
        }

        /// <summary>
        /// A file read finishes inside the constructor, so a file WWW is done at once, unlike
        /// Unity's WWW, which reads files asynchronously and may not be done yet.
        /// </summary>
        bool isDone => request == null || request.IsFinished;

        public override bool keepWaiting => !isDone;

        public string text
        {
            get
            {
                if (!isDone)
                    return string.Empty;
                return request != null ? request.downloadHandler.text : fileData.text;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (!isDone)
                    return new byte[0];
                return (request != null ? request.downloadHandler.Bytes : fileData.Bytes) ?? new byte[0];
            }
        }

        // Null when the download succeeded.
        public string error
        {
            get
            {
                if (!isDone)
                    return null;
                if (request == null)
                    return fileError;
                if (request.NetworkError != null)
                    return request.NetworkError;
                if (request.ResponseCode >= 400)
                    return request.ResponseCode + " " + request.ReasonPhrase;
                return null;
            }
        }

        public AssetBundle assetBundle => bundle;

        // URL-encodes like Unity: UTF-8, space as '+', other reserved bytes as lower-case %xx.
        public static string EscapeURL(string s)
        {
            if (s == null)
                return null;
            StringBuilder escaped = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                if (b == ' ')
                    escaped.Append('+');
                else if (b > 0x20 && b < 0x7f && Reserved.IndexOf((char)b) < 0)
                    escaped.Append((char)b);
                else
                    escaped.Append('%').Append(b.ToString("x2"));
            }
            return escaped.ToString();
        }

        static bool IsFile(string url)
        {
            return url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) || Path.IsPathRooted(url);
        }

        static string FilePath(string url)
        {
            if (!url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                return url;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
                return uri.LocalPath;
            return url.Substring("file:".Length).TrimStart('/').Insert(0, "/");
        }
    }
}
