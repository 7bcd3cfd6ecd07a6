using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The map scenes (start, checkpoints, barriers, the race HUD) and the garage's single-run panel.
/// </summary>
public static partial class Scenes
{
    /// <summary>The modes the single-run panel offers; the first starts selected.</summary>
    public static readonly GameMode[] RunModes = { GameMode.Classic, GameMode.Race, GameMode.LongDrift, GameMode.Freeride };

    static partial void PlayPanels(Transform canvas, List<Panel> panels)
    {
        var panel = Panel(canvas, "SingleRun", panels);
        var modes = Go("Modes", panel.transform).transform;
        foreach (var mode in RunModes)
        {
            var b = Go(mode.ToString(), modes);
            Add<Button>(b);
            Add<SingleRunButton>(b, "_buttonImage", Add<Image>(b), "_selectBorder", Go("Selected", b.transform),
                "_name", Text(b.transform, "RunName", ScriptLocalization.Get("MODE_" + mode.ToString().ToUpper()).ToUpper()));
        }
        Add<SingleRunPanel>(panel, "_mapButtonsContent", Go("Maps", panel.transform).transform, "_modeButtonsContent", modes,
            "_buttonPrefab", Assets.RunButton, "_runButton", Button(panel.transform, "Run"));
        PanelBack(panel.transform);
    }

    static RectTransform Bar(Transform parent, string name, float width)
    {
        var bar = (RectTransform)Go(name, parent).transform;
        bar.sizeDelta = new Vector2(width, 10);
        return bar;
    }

    static TextMeshProUGUI Tmp(Transform parent, string name, string text = "")
    {
        var t = Add<TextMeshProUGUI>(Go(name, parent));
        t.text = text;
        return t;
    }

    static partial void MapScene(string map)
    {
        var orbit = Add<OrbitCamera>(Camera());
        Add<ScreenshotGameCamera>(orbit.gameObject);
        Add<CarSpawner>(Go("Start"));

        // A loop of checkpoints (Harbour's is longer), a barrier beside each.
        int count = map == "Harbour" ? 4 : 3;
        var points = new CheckPoint[count];
        for (int i = 0; i < count; i++)
        {
            var angle = 2 * Mathf.PI * (i + 1) / (count + 1);
            var point = Go("CheckPoint" + i);
            point.transform.position = new Vector3(60 * (1 - Mathf.Cos(angle)), 0, 60 * Mathf.Sin(angle));
            Add<MeshCollider>(point).isTrigger = true;
            points[i] = Add<CheckPoint>(point, "Id", i);
            var barrier = Go("Barrier" + i);
            barrier.tag = "Barrier";
            barrier.transform.position = point.transform.position + new Vector3(8, 0, 0);
            Add<MeshCollider>(barrier);
        }
        Add<Track>(Go("Track"), "_checkPoints", points, "_laps", 2);

        var canvas = Go("TrackCanvas");
        var c = canvas.transform;
        var hud = Add<TrackCanvas>(canvas);
        var game = Go("Game", c);
        var pause = Go("PauseScreen", c, false);
        var complete = Go("LevelCompleteScreen", c, false);
        var duel = Go("DuelCompleteScreen", c, false);
        var wait = Go("OpponentWaitScreen", c, false);
        Text(wait.transform, "WaitText", "Waiting for the opponent");
        Text(duel.transform, "DuelText", "Duel complete");

        // Game screen: progress, score, crash indicator, drift info, pause.
        Button(game.transform, "Pause", hud, "Pause", true);
        var progress = Go("ProgressBox", game.transform).transform;
        var score = Go("ScoreBox", game.transform).transform;
        var respawn = Button(game.transform, "Respawn", hud, "Respawn").gameObject;
        respawn.SetActive(false);
        var crash = Add<Image>(Go("CrashIndicator", game.transform));
        crash.color = Color.gray;

        var drift = Go("DriftCanvas", game.transform);
        var info = Go("DriftInfo", drift.transform);
        Add<Image>(info);
        var meter = Go("DistanceMeter", drift.transform);
        var driftCanvas = Add<DriftCanvas>(drift, "_driftScoreText", Tmp(info.transform, "DriftScore"), "_distanceMetter", meter,
            "_distanceSlider", Bar(meter.transform, "DistanceSlider", 300), "driftInfoAnimation", Add<Animation>(info));

        // Pause screen.
        Text(pause.transform, "PauseText", "Paused");
        Button(pause.transform, "Resume", hud, "Pause", false);
        Button(pause.transform, "Respawn", hud, "Respawn");
        Button(pause.transform, "Menu", hud, "Menu");
        var restart = Button(pause.transform, "Restart", hud, "Restart").gameObject;

        // Result screens: coins and the double-reward offer.
        Text(complete.transform, "CompleteText", "Level complete");
        Coins(complete.transform);
        Button(complete.transform, "Menu", hud, "Menu");
        Button(duel.transform, "Menu", hud, "Menu");
        var reward = Button(complete.transform, "Reward", hud, "Reward").gameObject;
        Add<RewardButton>(reward, "_text", Tmp(reward.transform, "RewardText"), "_barFillImage", Bar(reward.transform, "RewardBar", 200));

        // Countdown lights with their info box, and the hurry-up bar.
        var lights = Go("StartLight", c, false);
        var box = Go("StartInfo", lights.transform);
        var startLight = Add<StartLight>(lights, "_lights", Enumerable.Range(1, 3).Select(i => Add<Image>(Go("Light" + i, lights.transform))).ToArray(),
            "_disableColor", Color.gray, "_enableColor", Color.red, "_greenColor", Color.green, "_infoBox", box, "_infoText", Text(box.transform, "StartInfoText"));
        var hurry = Go("HurryUp", c, false);
        var hurryBar = Add<TimeOutBar>(hurry, "_barFillImage", Bar(hurry.transform, "HurryUpBar", 300));

        // The room chat (online freeride only).
        var chat = Go("Chat", c, false);
        var roomChat = Add<RoomChat>(chat, "_messageBoxField", Input(chat.transform, "Message"), "_messageBoxTransform", Go("Messages", chat.transform).transform,
            "_roomName", Text(chat.transform, "RoomName"), "_playersCount", Text(chat.transform, "PlayersCount"), "_messagePrefab", Assets.ChatMessage);
        Button(chat.transform, "Send", () => roomChat.SendMessage());

        var alert = Go("Alert", c, false);
        Text(alert.transform, "AlertText", "Wrong way");
        var playerWait = Go("PlayerWait", c, false);
        Text(playerWait.transform, "PlayerWaitText", "Waiting for players");

        Fields(hud,
            "_alert", alert, "_playerWait", playerWait, "_hurryUp", hurryBar, "_startLight", startLight, "_readyAnimation", Add<Animation>(lights),
            "_progressTitle", Tmp(progress, "ProgressTitle"), "_progressData", Text(progress, "Progress"), "_progressObj", progress.gameObject,
            "_scoreTitle", Tmp(score, "ScoreTitle"), "_scoreData", Text(score, "Score"), "_respawnButton", respawn, "_chat", chat,
            "_crushIndicator", crash, "OrbitCamera", orbit, "_restartButton", restart, "_driftCanvas", driftCanvas,
            "_uiArray", new[] { Ui(ScreenType.Game, game), Ui(ScreenType.Pause, pause), Ui(ScreenType.LevelComplete, complete),
                Ui(ScreenType.DuelComplete, duel), Ui(ScreenType.OpponentWait, wait) },
            "_camera", Add<RCC_Camera>(Go("RCC Camera")), "_dashboardInputs", Add<RCC_DashboardInputs>(Go("Dashboard", c)),
            "_mobileButtons", Add<RCC_MobileButtons>(Go("MobileButtons", game.transform)));
    }

    static UIScreen Ui(ScreenType type, GameObject go) => new UIScreen { type = type, go = new[] { go } };
}
