using System;
using UnityEngine;

/// <summary>
/// A struct, so a failed Array.Find gives a default entry whose go is null.
/// </summary>
[Serializable]
public struct UIScreen
{
    public GameObject[] go;
    public ScreenType type;
}
