// Stand-in for LeanLoader: loads an image from a file:// URL (or a local path) into a Texture2D and
// hands it to the options' setOnLoad action on the next frame, from a hidden "~LeanLoader" object's
// coroutine. A file that cannot be read or decoded gives null. Nothing is cached (src loads with
// setUseCache(false)), so deleteCache has nothing to delete.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class LeanLoader : MonoBehaviour
{
    private static LeanLoader runner;

    public static void load(string url, LLOptions options)
    {
        if (runner == null)
        {
            runner = new GameObject("~LeanLoader").AddComponent<LeanLoader>();
        }
        runner.StartCoroutine(runner.Load(url, options));
    }

    public static void deleteCache(string url)
    {
    }

    private IEnumerator Load(string url, LLOptions options)
    {
        yield return null;
        Texture2D texture = Decode(url, options.generateMipMaps);
        if (options.onLoad != null)
        {
            options.onLoad(texture);
        }
    }

    private static Texture2D Decode(string url, bool mipMaps)
    {
        string path = url;
        Uri uri;
        if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
        {
            path = uri.LocalPath;
        }
        if (!File.Exists(path))
        {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, mipMaps);
        if (!texture.LoadImage(File.ReadAllBytes(path)))
        {
            Destroy(texture);
            return null;
        }
        return texture;
    }
}
