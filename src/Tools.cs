using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Tools
{
    /// <summary>
    /// No trailing separator.
    /// </summary>
    public static string GetDocumentPath()
    {
        return Application.persistentDataPath;
    }

    /// <summary>
    /// Three bytes R, G, B; alpha is not written.
    /// </summary>
    public static void WriteColor(BinaryWriter writer, Color color)
    {
        Color32 color32 = color;
        writer.Write(color32.r);
        writer.Write(color32.g);
        writer.Write(color32.b);
    }

    public static string LoadAsText(string resourcePath)
    {
        return (Resources.Load(resourcePath) as TextAsset).text;
    }

    /// <summary>
    /// A gray that reads on the colour: the inverse of its luminance.
    /// </summary>
    public static Color InvertColorGray(Color color)
    {
        float gray = 1f - (0.299f * color.r + 0.587f * color.g + 0.114f * color.b);
        return new Color(gray, gray, gray);
    }

    /// <summary>
    /// Chunks of length characters; the last one may be shorter.
    /// </summary>
    public static string[] SplitByLength(string text, int length)
    {
        var parts = new List<string>();
        for (int i = 0; i < text.Length; i += length)
            parts.Add(text.Substring(i, Mathf.Min(length, text.Length - i)));
        return parts.ToArray();
    }

    public static string RandomNumbers(int count)
    {
        var builder = new StringBuilder(count);
        for (int i = 0; i < count; i++)
            builder.Append(Random.Range(0, 10));
        return builder.ToString();
    }
}
