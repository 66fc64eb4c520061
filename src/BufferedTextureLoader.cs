using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads textures from URLs a few at a time: the requests wait in a queue, so that a page of
/// thumbnails does not start all of its downloads at once. A failed download gives null.
/// </summary>
public class BufferedTextureLoader : Singleton<BufferedTextureLoader>
{
    private const int MaxConcurrentLoads = 4;

    private readonly Queue<KeyValuePair<string, Action<Texture2D>>> pendingLoads = new Queue<KeyValuePair<string, Action<Texture2D>>>();

    private int activeLoads;

    public void EnqueueTextureLoad(string url, Action<Texture2D> onLoad)
    {
        pendingLoads.Enqueue(new KeyValuePair<string, Action<Texture2D>>(url, onLoad));
        StartPendingLoads();
    }

    private void StartPendingLoads()
    {
        while (activeLoads < MaxConcurrentLoads && pendingLoads.Count > 0)
        {
            KeyValuePair<string, Action<Texture2D>> load = pendingLoads.Dequeue();
            activeLoads++;
            StartCoroutine(Load(load.Key, load.Value));
        }
    }

    private IEnumerator Load(string url, Action<Texture2D> onLoad)
    {
        WWW request = new WWW(url);
        yield return request;

        Texture2D texture = null;
        if (string.IsNullOrEmpty(request.error))
        {
            texture = new Texture2D(2, 2);
            if (!texture.LoadImage(request.bytes))
            {
                Destroy(texture);
                texture = null;
            }
        }

        activeLoads--;
        if (onLoad != null)
        {
            onLoad(texture);
        }
        StartPendingLoads();
    }
}
