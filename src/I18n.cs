using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The texts of the chosen language, read from Resources/I18n/&lt;code&gt; as key=value lines; "\n"
/// in a value is a line break.
/// </summary>
public class I18n
{
    public static Dictionary<string, string> Fields = new Dictionary<string, string>();

    public static void SetLanguage(string language)
    {
        var fields = new Dictionary<string, string>();
        foreach (var line in Resources.Load<TextAsset>("I18n/" + language).text.Split('\n'))
        {
            int separator = line.IndexOf('=');
            if (separator > 0 && !line.StartsWith("#"))
            {
                fields[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
        }
        Fields = fields;
    }
}
