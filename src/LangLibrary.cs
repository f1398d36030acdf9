using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts, read once from the Strings resource: one "key=text" a line.
/// </summary>
public static class LangLibrary
{
    private static Dictionary<string, string> _texts;

    /// <summary>
    /// A key with no text gives the key itself, with a warning.
    /// </summary>
    public static string GetText(string key)
    {
        if (_texts == null)
        {
            _texts = new Dictionary<string, string>();
            foreach (string line in Resources.Load<TextAsset>("Strings").text.Split('\n'))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                    _texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
        }

        string text;
        if (_texts.TryGetValue(key, out text))
            return text;
        Debug.LogWarning(string.Format("No text for {0}", key));
        return key;
    }

    /// <summary>
    /// Picks the text for the number's form: one for 1, 21, 31 (not 11); few for 2-4, 22-24 (not
    /// 12-14); many for the rest.
    /// </summary>
    public static string GetNumeral(int number, string one, string few, string many)
    {
        int units = number % 10;
        int tens = number % 100;
        if (units == 1 && tens != 11)
            return GetText(one);
        if (units >= 2 && units <= 4 && (tens < 12 || tens > 14))
            return GetText(few);
        return GetText(many);
    }
}
