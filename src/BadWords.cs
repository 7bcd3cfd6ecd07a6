/*
 * Tests text against regex patterns loaded from a Resources text asset. Check builds the pattern
 * list on first use, strips some punctuation and spaces, and returns true at the first pattern
 * that matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class BadWords
{
    private static List<Regex> _filter;

    public static void Initialize()
    {
        // Each non-empty line of the asset becomes its own case-insensitive compiled pattern.
        _filter = (Resources.Load("Data/BadWords") as TextAsset).text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
            .Select((word) => new Regex(word, RegexOptions.IgnoreCase | RegexOptions.Compiled))
            .ToList();
    }

    public static bool Check(string text)
    {
        if (_filter == null)
            Initialize();

        // For example "b.a-d w*o" becomes "badwo", so inserting these characters cannot break up a
        // match.
        string finalText = text.Replace(".", "");
        finalText = finalText.Replace("-", "");
        finalText = finalText.Replace("*", "");
        finalText = finalText.Replace("&", "");
        finalText = finalText.Replace("$", "");
        finalText = finalText.Replace(" ", "");

        foreach (var word in _filter)
        {
            var matches = word.Matches(finalText);
            foreach (Match match in matches)
                Debug.Log(match.Value);

            if (matches.Count > 0){
                Debug.Log(word);
                return true;
            }
        }
        return false;
    }
}
