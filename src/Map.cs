using System;
using UnityEngine;

/// <summary>
/// Name is also the map's scene name. One score board per mode.
/// </summary>
[Serializable]
public class Map
{
    public string Name;
    public Sprite LevelSprite;
    public ScoreBoardId[] ScoreBoardIds;
}
