/// <summary>
/// Names are parsed from UI event strings (TrackCanvas.SetMode(string)).
/// </summary>
public enum ScreenType
{
    Game,
    Pause,
    LevelComplete,
    DuelComplete,
    OpponentWait
}
