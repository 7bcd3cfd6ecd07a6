/*
 * Holds game-wide constants: the save format version, base prices and rewards, limits and
 * timeouts, decal storage paths and keys, analytics ids, image sizes, and the game modes played
 * online.
 */
using UnityEngine;

public static class Globals
{
    public const byte SAVE_VERSION = 3;

    // Base prices, turned into coins by PriceController.CalculatePrice.
    public const int START_COINS = 10;
    public const int PAINT_COST = 1;
    public const int WHEEL_COST = 1;
    public const int DECAL_COST = 1;
    public const int SUSPENSION_COST = 1;
    public const int GARAGE_REWARD_COINS = 1;

    public const int MAX_DEPOSIT = 50000;
    public const float GREAT_DISTANCE = 2f;
    public const float AD_SHOW_TIMEOUT = 120f;

    // Appended to Tools.GetDocumentPath(), so it starts and ends with a separator.
    public const string CAR_DECAL_PATH = "/Decals/";
    public const string CAR_DECAL_SAVE_KEY = "CAR_DECALS";
    public const string ONLINE_VERSION = "1";

    public const string KOCHAVA_ID = "kochava-app-guid";
    public const string KOCHAVA_PARTNER_NAME = "partner-name";

    public static readonly Vector2Int DecalSize = new Vector2Int(512, 512);
    public static readonly Vector2Int CAR_ICONS_SIZE = new Vector2Int(256, 128);

    /// <summary>
    /// The field is readonly, but the array's elements can still be changed by any code.
    /// </summary>
    public static readonly GameMode[] OnlineModes = { GameMode.Duel, GameMode.Freeride, GameMode.Race };
}
