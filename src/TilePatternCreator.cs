using UnityEngine;
using IO.Swagger.Model;

/// <summary>
/// Builds the repeating texture of a tiled surface from one tile's texture: the tiles are laid out in the config's style
/// (grid, rows or columns offset by half a tile, or rows offset at random), separated by seams of the config's width in
/// the tile's average, lighter or darker colour, and mirrored in alternate places when the pattern allows flips.
/// The pattern is the smallest block that repeats; its size in cm follows from the tile size of the treatment's variation.
/// </summary>
public class TilePatternCreator
{
    private const int RANDOM_OFFSET_ROWS = 4;
    private const float SEAM_SHADE = 0.5f;

    private readonly PatternCreatorConfig config;
    private readonly SurfaceTreatmentApplication treatmentApplication;

    public TilePatternCreator(PatternCreatorConfig config, SurfaceTreatmentApplication treatmentApplication)
    {
        this.config = config;
        this.treatmentApplication = treatmentApplication;
    }

    public SurfaceTreatmentPattern CreatePattern(Texture2D source)
    {
        SetTileSizeFromTreatment();

        int tileWidth = source.width;
        int tileHeight = source.height;
        Color32[] tile = source.GetPixels32();

        float pixelsPerCmX = tileWidth / config.SingleTileWidthCm;
        float pixelsPerCmY = tileHeight / config.SingleTileHeightCm;
        int cellWidth = tileWidth + Mathf.Max(0, Mathf.RoundToInt(config.SeamWidthCm * pixelsPerCmX));
        int cellHeight = tileHeight + Mathf.Max(0, Mathf.RoundToInt(config.SeamWidthCm * pixelsPerCmY));

        config.SeamColorRGB = SeamColor(tile);
        Color32 seam = config.SeamColorRGB;

        TilePattern.TileLayoutStyle style = config.Style;
        int columns = (style == TilePattern.TileLayoutStyle.VOffset ? 2 : 1) * (config.AllowFlipX ? 2 : 1);
        int rowsPerFlip = style == TilePattern.TileLayoutStyle.HOffset ? 2 : style == TilePattern.TileLayoutStyle.HOffsetRandom ? RANDOM_OFFSET_ROWS : 1;
        int rows = rowsPerFlip * (config.AllowFlipY ? 2 : 1);
        int width = columns * cellWidth;
        int height = rows * cellHeight;

        int[] rowOffsets = RowOffsets(style, rows, cellWidth);

        Color32[] pattern = new Color32[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int px = x;
                int py = y;
                if (style == TilePattern.TileLayoutStyle.VOffset)
                {
                    int column = x / cellWidth;
                    py = Wrap(y - (column % 2 == 1 ? cellHeight / 2 : 0), height);
                }
                else
                {
                    px = Wrap(x - rowOffsets[y / cellHeight], width);
                }

                int cellX = px / cellWidth;
                int cellY = py / cellHeight;
                int u = px - cellX * cellWidth;
                int v = py - cellY * cellHeight;
                if (u >= tileWidth || v >= tileHeight)
                {
                    pattern[y * width + x] = seam;
                    continue;
                }
                if (config.AllowFlipX && cellX % 2 == 1)
                {
                    u = tileWidth - 1 - u;
                }
                if (config.AllowFlipY && cellY % 2 == 1)
                {
                    v = tileHeight - 1 - v;
                }
                pattern[y * width + x] = tile[v * tileWidth + u];
            }
        }

        Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        texture.SetPixels32(pattern);
        texture.Apply();

        return new SurfaceTreatmentPattern
        {
            Texture = texture,
            WidthInCm = width / pixelsPerCmX,
            HeightInCm = height / pixelsPerCmY
        };
    }

    /// <summary>
    /// The tile's size in cm is the piece size of the treatment's variation (width along x, length along y).
    /// </summary>
    private void SetTileSizeFromTreatment()
    {
        SurfaceTreatmentVariation variation = treatmentApplication != null ? treatmentApplication.SurfaceTreatmentVariation : null;
        if (variation != null && variation.PieceSizeInCm != null)
        {
            if (variation.PieceSizeInCm.Width.GetValueOrDefault() > 0f)
            {
                config.SingleTileWidthCm = variation.PieceSizeInCm.Width.Value;
            }
            if (variation.PieceSizeInCm.Length.GetValueOrDefault() > 0f)
            {
                config.SingleTileHeightCm = variation.PieceSizeInCm.Length.Value;
            }
        }
    }

    /// <summary>
    /// The average colour of the tile, or that colour made lighter or darker, as the pattern asks.
    /// </summary>
    private Color SeamColor(Color32[] tile)
    {
        long r = 0, g = 0, b = 0;
        foreach (Color32 pixel in tile)
        {
            r += pixel.r;
            g += pixel.g;
            b += pixel.b;
        }
        int count = Mathf.Max(1, tile.Length);
        Color average = new Color(r / (255f * count), g / (255f * count), b / (255f * count), 1f);

        switch (config.SeamColorType)
        {
            case TilePattern.TileSeamColorType.Lighter:
                return Color.Lerp(average, Color.white, SEAM_SHADE);
            case TilePattern.TileSeamColorType.Darker:
                return Color.Lerp(average, Color.black, SEAM_SHADE);
            default:
                return average;
        }
    }

    /// <summary>
    /// How far each row is shifted to the right: half a tile on odd rows for HOffset, a random amount (the same for the
    /// same treatment) for HOffsetRandom, none otherwise.
    /// </summary>
    private int[] RowOffsets(TilePattern.TileLayoutStyle style, int rows, int cellWidth)
    {
        int[] offsets = new int[rows];
        System.Random random = new System.Random(treatmentApplication != null && treatmentApplication.Product != null && treatmentApplication.Product.Id != null
            ? StableHash(treatmentApplication.Product.Id) : 0);
        for (int row = 0; row < rows; row++)
        {
            if (style == TilePattern.TileLayoutStyle.HOffset)
            {
                offsets[row] = row % 2 == 1 ? cellWidth / 2 : 0;
            }
            else if (style == TilePattern.TileLayoutStyle.HOffsetRandom)
            {
                offsets[row] = random.Next(cellWidth);
            }
        }
        return offsets;
    }

    private static int StableHash(string text)
    {
        int hash = 17;
        foreach (char c in text)
        {
            hash = hash * 31 + c;
        }
        return hash;
    }

    private static int Wrap(int value, int size)
    {
        int wrapped = value % size;
        return wrapped < 0 ? wrapped + size : wrapped;
    }
}
