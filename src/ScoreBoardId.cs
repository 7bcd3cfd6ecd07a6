/*
 * Pairs a game mode with a score board ID; it is serializable so Unity can store it inside
 * components.
 */
using System;

[Serializable]
public class ScoreBoardId
{
    public GameMode Mode;
    public string ID;
}
