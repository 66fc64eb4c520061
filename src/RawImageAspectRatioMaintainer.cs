/// <summary>
/// Keeps a RawImage's aspect ratio to that of its texture, taken from a texture source when one is set
/// (the camera panel, whose texture is remade when the camera starts).
/// </summary>
public class RawImageAspectRatioMaintainer : RawImageAspectRatioFitter
{
    private BaseTextureSource optionalTextureSource;

    public BaseTextureSource OptionalTextureSource
    {
        set { optionalTextureSource = value; }
    }

    public void UpdateAspectRatioToMatchTexture()
    {
        if (optionalTextureSource != null && optionalTextureSource.GetTexture() != null)
        {
            texture = optionalTextureSource.GetTexture();
        }
        else
        {
            AdjustAspectRatio();
        }
    }
}
