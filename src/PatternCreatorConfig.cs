/*
 * Tile layout settings that read through to an optional TilePattern and fall back to fixed
 * defaults when there is none, plus a source matrix that this config owns and disposes.
 */
using UnityEngine;
using IO.Swagger.Model;
using OpenCVForUnity;

public class PatternCreatorConfig
{
    public TilePattern.TileLayoutStyle Style
    {
        get
        {
            if (tilePattern != null)
                return tilePattern.LayoutStyleEnum();
            return TilePattern.TileLayoutStyle.Grid;
        }
    }

    public TilePattern.TileSeamColorType SeamColorType
    {
        get
        {
            if (tilePattern != null)
                return tilePattern.SeamColorTypeEnum();
            return TilePattern.TileSeamColorType.Average;
        }
    }
    public float SeamWidthCm 
    {
        get
        {
            // When a pattern exists but has no seam width, the result is 0, not the 0.2 used when
            // there is no pattern.
            if (tilePattern != null)
                return tilePattern.SeamWidthInCm.GetValueOrDefault(0f);
            return 0.2f;
        }
    }

    /// <summary>
    /// Unlike the properties above, tile size is a plain field defaulting to 1 cm and is never
    /// taken from the pattern.
    /// </summary>
    public float SingleTileWidthCm = 1.0f;
    public float SingleTileHeightCm = 1.0f;

    public Color SeamColorRGB = Color.white;

    public bool AllowFlipX
    {
        get
        {
            if (tilePattern != null)
                return tilePattern.AllowFlipX.GetValueOrDefault(false);
            return false;
        }
    }
    public bool AllowFlipY
    {
        get
        {
            if (tilePattern != null)
                return tilePattern.AllowFlipY.GetValueOrDefault(false);
            return false;
        }
    }

    protected Mat source;
    public Mat Source 
    {
        get { return source; }
        // Assigning a different Mat disposes the old one, so callers hand over ownership and must
        // not use the replaced matrix again; assigning the same instance keeps it.
        set {
            if (source != null && source != value)
            {
                source.Dispose();
                source = null;
            }
            source = value;
        } 
    }

    protected TilePattern tilePattern;

    public PatternCreatorConfig(TilePattern tilePattern)
    {
        this.tilePattern = tilePattern;
    }

    /// <summary>
    /// Finalizer that releases source if it is still set; it runs on the garbage collector's
    /// schedule, not at a predictable point.
    /// </summary>
    ~PatternCreatorConfig()
    {
        // destructor to clean up source in case app is shut down before it can be fully disposed.
        if (source != null)
        {
            source.Dispose();
            source = null;
        }
    }
}
