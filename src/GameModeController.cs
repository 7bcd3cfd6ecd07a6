/*
 * Holds static settings shared across scenes: mode, map, online flag, room name and password, and
 * an obscured deposit value. InGame is true whenever the active scene is not a menu scene.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameModeController : MonoBehaviour
{
    public static GameMode Mode = GameMode.Freeride;
    public static Map Map;

    public static bool Online = false;
    public static string RoomName = "";
    public static string RoomPassword = "";

    /// <summary>
    /// Names are compared exactly, so any scene not called Garage, Shop or Tuning counts as in
    /// game.
    /// </summary>
    public static bool InGame => !MENU_SCENES.Contains(SceneManager.GetActiveScene().name);

    public static readonly string[] MENU_SCENES = { "Garage", "Shop", "Tuning" };

    public static ObscuredInt Deposit;
}
