// Stand-in for PlayerPrefsX: arrays kept in PlayerPrefs. A string array is stored as one string,
// each element written as its length, ':' and its text.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool SetStringArray(string key, string[] stringArray)
    {
        StringBuilder packed = new StringBuilder();
        foreach (string element in stringArray)
        {
            string text = element ?? string.Empty;
            packed.Append(text.Length.ToString(CultureInfo.InvariantCulture)).Append(':').Append(text);
        }
        PlayerPrefs.SetString(key, packed.ToString());
        return true;
    }

    // The stored array, or an empty one when the key is missing or holds something else.
    public static string[] GetStringArray(string key)
    {
        string packed = PlayerPrefs.GetString(key, string.Empty);
        List<string> elements = new List<string>();
        int at = 0;
        while (at < packed.Length)
        {
            int colon = packed.IndexOf(':', at);
            int length;
            if (colon < 0
                || !int.TryParse(packed.Substring(at, colon - at), NumberStyles.None, CultureInfo.InvariantCulture, out length)
                || (long)colon + 1 + length > packed.Length)
            {
                return new string[0];
            }
            elements.Add(packed.Substring(colon + 1, length));
            at = colon + 1 + length;
        }
        return elements.ToArray();
    }
}
