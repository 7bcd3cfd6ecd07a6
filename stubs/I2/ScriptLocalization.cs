// Stand-in for I2 Localization's I2.Loc.ScriptLocalization (English terms from Resources/Text/Terms.txt).
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        private static Dictionary<string, string> _terms;
        private static readonly HashSet<string> _warned = new HashSet<string>();

        public static string Get(string Term)
        {
            if (_terms == null)
            {
                _terms = Load();
            }
            if (Term != null && _terms.TryGetValue(Term, out var text))
            {
                return text;
            }
            if (_warned.Add(Term ?? ""))
            {
                Debug.LogWarning("Localization term not found: " + Term);
            }
            return Term;
        }

        // One `TERM=text` per line; `\n` in a text is a line break.
        private static Dictionary<string, string> Load()
        {
            var terms = new Dictionary<string, string>();
            // Only this one text asset is read, so the chosen language never changes what Get
            // returns, unlike I2 Localization.
            var asset = Resources.Load<TextAsset>("Text/Terms");
            if (asset == null)
            {
                return terms;
            }
            foreach (var raw in asset.text.Split('\n'))
            {
                var line = raw.TrimEnd('\r');
                var eq = line.IndexOf('=');
                if (eq > 0)
                {
                    terms[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
                }
            }
            return terms;
        }
    }
}
