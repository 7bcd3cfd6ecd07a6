/// <summary>
/// Names are parsed from strings (button names, the room property "mode"), so renaming breaks them.
/// </summary>
public enum GameMode
{
    Freeride,
    Classic,
    ConeDestroy,
    LongDrift,
    Duel,
    Race
}
