/// <summary>
/// Colour space in which images are blurred and compared
/// </summary>
public enum ColorSpace
{
    HSV,
    YUV
}
