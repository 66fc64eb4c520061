// Stand-in for LLOptions: the options of a LeanLoader.load call, set by chained setters.
using System;
using UnityEngine;

public class LLOptions
{
    /// <summary>
    /// LeanLoader in this stub reads only generateMipMaps and onLoad, so cacheLife, useFile and
    /// useCache change nothing, unlike LeanLoader, which caches loaded images.
    /// </summary>
    internal int cacheLife;
    internal bool generateMipMaps;
    internal bool useFile;
    internal bool useCache = true;
    internal Action<Texture2D> onLoad;

    public LLOptions setCacheLife(int cacheLife)
    {
        this.cacheLife = cacheLife;
        return this;
    }

    public LLOptions setGenerateMipMaps(bool generateMipMaps)
    {
        this.generateMipMaps = generateMipMaps;
        return this;
    }

    public LLOptions setUseFile(bool useFile)
    {
        this.useFile = useFile;
        return this;
    }

    public LLOptions setUseCache(bool useCache)
    {
        this.useCache = useCache;
        return this;
    }

    public LLOptions setOnLoad(Action<Texture2D> onLoad)
    {
        this.onLoad = onLoad;
        return this;
    }
}
