using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads textures from URLs a few at a time: the requests wait in a queue and a small number is
/// started each frame, so that a page of thumbnails does not start all of its downloads at once.
/// </summary>
public class BufferedTextureLoader : Singleton<BufferedTextureLoader>
{
    private const int LoadsStartedPerFrame = 2;

    private readonly Queue<KeyValuePair<string, Action<Texture2D>>> pendingLoads = new Queue<KeyValuePair<string, Action<Texture2D>>>();

    public void EnqueueTextureLoad(string url, Action<Texture2D> onLoad)
    {
        pendingLoads.Enqueue(new KeyValuePair<string, Action<Texture2D>>(url, onLoad));
    }

    void Update()
    {
        for (int i = 0; i < LoadsStartedPerFrame && pendingLoads.Count > 0; i++)
        {
            KeyValuePair<string, Action<Texture2D>> load = pendingLoads.Dequeue();
            LeanLoader.load(load.Key, new LLOptions().setOnLoad(texture =>
            {
                if (load.Value != null)
                {
                    load.Value(texture);
                }
            }));
        }
    }
}
