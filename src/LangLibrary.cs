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
    /// Picks the text for the number's form in the strings' language, English: one for 1, many
    /// for the rest (English has no few form).
    /// </summary>
    public static string GetNumeral(int number, string one, string few, string many)
    {
        if (number == 1)
            return GetText(one);
        return GetText(many);
    }
}
