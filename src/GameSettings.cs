using System;
using UnityEngine;

public static class GameSettings
{
    public static Action<string> OnParamValueChange;

    /// <summary>
    /// 0 is the low quality level.
    /// </summary>
    public static int Quality => PlayerPrefs.GetInt("Quality", 1);

    public static bool ShowNickName
    {
        get => PlayerPrefs.GetInt("ShowNickName", 1) == 1;
        set
        {
            PlayerPrefs.SetInt("ShowNickName", value ? 1 : 0);
            OnParamValueChange?.Invoke("ShowNickName");
        }
    }

    /// <summary>
    /// Stores the current values, so settings missing from the prefs get their defaults.
    /// </summary>
    public static void Init()
    {
        PlayerPrefs.SetInt("Quality", Quality);
        PlayerPrefs.SetInt("ShowNickName", ShowNickName ? 1 : 0);
    }
}
