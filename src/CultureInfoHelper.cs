using System.Globalization;

/// <summary>
/// Text casing for labels that come from the catalogue in lower or upper case.
/// </summary>
public static class CultureInfoHelper
{
    public static string ToTitleCase(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        TextInfo textInfo = CultureInfo.CurrentCulture.TextInfo;
        return textInfo.ToTitleCase(textInfo.ToLower(text));
    }
}
