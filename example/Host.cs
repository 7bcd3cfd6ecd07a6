/*
 * Runs the game headless and drives it from text. Setup creates the data folder and registers
 * assets and scenes, and it must run before Start. Start loads Loading and steps frames until Shop
 * or Garage is the active scene. Play carries out one command against the live hierarchy and steps
 * a frame after each click or set. Screen reports the active scene name and every non-empty Text
 * or TMP_Text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part: the data folder, the assets and scenes, the first scene, and a player's touches.
/// </summary>
public static class Host
{
    public static void Setup(string dataPath)
    {
        Directory.CreateDirectory(dataPath);
        Engine.DataPath = dataPath;
        Assets.Register();
        Scenes.Register();
    }

    /// <summary>Loads the Loading scene and steps frames until the first screen is up.</summary>
    public static void Start()
    {
        SceneManager.LoadScene("Loading");
        // The cap of 1000 frames ends the loop even if neither Shop nor Garage ever becomes
        // active. Start then returns anyway.
        for (int i = 0; i < 1000 && !new[] { "Shop", "Garage" }.Contains(SceneManager.GetActiveScene().name); i++)
            Engine.Step();
        Engine.Wait(0.5f);
    }

    /// <summary>
    /// Returns the first component of type T whose object has exactly this name and is active in
    /// the hierarchy, or null if there is none.
    /// </summary>
    public static T Find<T>(string name) where T : Component => Engine.Roots.ToArray()
        .SelectMany(r => r.GetComponentsInChildren<T>())
        .FirstOrDefault(c => c.gameObject.name == name && c.gameObject.activeInHierarchy);

    /// <summary>One line of the touch screen: click NAME [N], set NAME VALUE, wait SECONDS.</summary>
    public static string Play(string line)
    {
        // The split is capped at three parts, so VALUE keeps its spaces: "set RoomName My room"
        // gives name "RoomName" and value "My room". A blank line would leave parts empty, and
        // Program skips such lines.
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        var name = parts.Length > 1 ? parts[1] : "";
        var value = parts.Length > 2 ? parts[2] : "";
        switch (parts[0])
        {
            case "wait":
                // For wait, the seconds sit in the name slot, and the invariant culture makes
                // "0.5" parse the same everywhere.
                Engine.Wait(float.Parse(name, CultureInfo.InvariantCulture));
                return "";
            case "click":
                var buttons = Engine.Roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Button>()).Where(b => b.interactable).ToList();
                // By name, else by the label on it; list elements share one name, so N picks the N-th (from 1), else the last.
                var named = buttons.Where(b => b.gameObject.name == name).ToList();
                if (named.Count == 0) named = buttons.Where(b => b.GetComponentInChildren<Text>()?.text == name).ToList();
                // "click Join 2" takes the second match. "0" becomes index -1, which gives null
                // and the error text, and a non-number makes int.Parse throw.
                var button = value == "" ? named.LastOrDefault() : named.ElementAtOrDefault(int.Parse(value) - 1);
                // TrimEnd drops the trailing space when no N was given.
                if (button == null) return ("no active button " + name + " " + value).TrimEnd();
                button.Click();
                break;
            case "set":
                if (!Set(name, value)) return "no active control " + name;
                break;
            default:
                return "unknown command " + parts[0];
        }
        // Clicks and sets step one frame so their effects appear in the next Screen. Wait and the
        // error returns do not reach this step.
        Engine.Step();
        return "";
    }

    private static bool Set(string name, string value)
    {
        // Control kinds are tried in this fixed order, so an InputField hides a same-named Slider.
        if (Find<InputField>(name) is InputField field) field.text = value;
        else if (Find<Slider>(name) is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (Find<Toggle>(name) is Toggle toggle) toggle.isOn = bool.Parse(value);
        else if (Find<Dropdown>(name) is Dropdown dropdown)
        {
            int index = dropdown.options.FindIndex(o => string.Equals(o.text, value, StringComparison.OrdinalIgnoreCase));
            // Option text is matched without regard to case, otherwise VALUE is taken as an index.
            // "set Mode duel" selects "Duel", while "set Mode 2" selects index 2.
            dropdown.value = index >= 0 ? index : int.Parse(value);
        }
        else if (Find<CUIColorPicker>(name) is CUIColorPicker picker)
            picker.Pick(ParseColor(value));
        else
            return false;
        return true;
    }

    /// <summary>#RRGGBB or #RRGGBBAA.</summary>
    public static Color ParseColor(string html)
    {
        var hex = html.TrimStart('#');
        // A missing pair becomes 255: "#FF0000" gives opaque red, and "#00FF0080" gives green with
        // alpha 128.
        byte Part(int i) => i < hex.Length ? byte.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) : (byte)255;
        return new Color32(Part(0), Part(2), Part(4), Part(6));
    }

    /// <summary>The active scene and the texts on screen.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder("[" + SceneManager.GetActiveScene().name + "]");
        foreach (var root in Engine.Roots.ToArray())
            foreach (var graphic in root.GetComponentsInChildren<Graphic>())
            {
                // Newlines become " / " so each element stays on one output line.
                var text = graphic is Text t ? t.text : graphic is TMP_Text tmp ? tmp.text : null;
                if (!string.IsNullOrEmpty(text)) sb.Append("\n  ").Append(graphic.gameObject.name).Append(": ").Append(text.Replace("\n", " / "));
            }
        return sb.ToString();
    }
}
