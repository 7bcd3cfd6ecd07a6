/*
 * Plays single-player runs through the Fresh host and checks the HUD, scoring, checkpoints,
 * crashes, ads, rewards and statistics. Run starts from the garage with the first car, accepts the
 * consent when ads are wanted, picks the mode and map, and waits 6 s so the start countdown is
 * over. Track events are faked by sending OnTriggerEnter and OnCollisionEnter messages to
 * checkpoints, detectors and the car. Drifts are faked by setting the rigidbody's velocity in the
 * car's frame. Private DateTime fields are backdated to move timers, and some checks sleep in real
 * time before stepping.
 */
using System;
using System.Threading;
using AppodealAds.Unity.Api;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CoinsController;
using static Fresh;
using static LadaStatistic;
using static UnityEngine.Color;

public class PlayTests
{
    // A fresh player with the free car (consent unless !ads) runs.
    static CarController Run(GameMode mode, bool ads = true, bool harbour = false)
    {
        Play.GarageWithFirstCar();
        if (ads) Click("Accept");
        Start(mode, harbour);
        Engine.Wait(6);
        return GarageController.CurrentCar;
    }

    static CarController Finish(bool ads = true)
    {
        // A Classic run is finished by a one-second drift, which gives a non-zero score, followed
        // by passing checkpoints 0, 1 and 2 in order.
        var car = Run(GameMode.Classic, ads);
        Drift(car, 1);
        Pass(car, 0, 1, 2);
        return car;
    }

    static void Start(GameMode mode, bool harbour = false)
    {
        Click("OpenSingleRun");
        Click(mode.ToString());
        // RunButton(Clone) picks the second map, Harbour, instead of the default Airfield.
        if (harbour) Click("RunButton(Clone)");
        Click("Run");
    }

    static string Text(string name) => Find<Text>(name).text;
    static string Tmp(string name) => Find<TextMeshProUGUI>(name).text;
    static bool Selected(Transform button) => button.Find("Selected").gameObject.activeSelf;
    static Collider Col(string name) => Find<Collider>(name);
    static Color Hue(string name) => Find<Image>(name).color;
    static Color Crash => Hue("CrashIndicator");
    /// <summary>
    /// The score label uses thousands separators, which are removed before parsing.
    /// </summary>
    static int Score => int.Parse(Text("Score").Replace(",", ""));

    static void Pass(CarController car, params int[] ids)
    {
        // The car's collider is passed as the trigger's other collider, as a physics contact would
        // pass it.
        foreach (var id in ids)
            Find<CheckPoint>("CheckPoint" + id).SendMessage("OnTriggerEnter", car.ColliderObject.GetComponent<Collider>());
    }

    /// <summary>
    /// The Collision carries the other object and a relative velocity of speed along x, so speed
    /// sets how hard the hit is.
    /// </summary>
    static void Hit(CarController car, float speed = 20, string with = "Barrier0")
        => car.gameObject.SendMessage("OnCollisionEnter", new Collision(Col(with).gameObject, new Vector3(speed, 0, 0)));

    /// <summary>
    /// The velocity is given in the car's own frame, with x sideways and z forward, and rotated
    /// into world space.
    /// </summary>
    static void Slide(CarController car, float x, float z) => car.GetRigidbody().velocity = car.transform.rotation * new Vector3(x, 0, z);

    static void Drift(CarController car, float seconds)
    {
        // (10, 17.32) is a speed of 20 at 30 degrees off the heading, since 10 = 20 sin 30 and
        // 17.32 ≈ 20 cos 30. Turning to (0, 20) keeps the speed but lines it up, which ends the
        // drift on the next frame.
        Slide(car, 10, 17.32f);
        Engine.Wait(seconds);
        Slide(car, 0, 20);
        Engine.Step();
    }

    [Fact]
    public void SingleRunPicksMapAndModeAndLoadsTheMapOffline()
    {
        Play.GarageWithFirstCar();
        // A connected client must not make a single run online.
        PhotonNetwork.ConnectUsingSettings("1");
        Engine.Step(3);
        Click("OpenSingleRun");
        var (airfield, harbour, classic) = (Find<Transform>("Maps").GetChild(0), Find<Transform>("Maps").GetChild(1), Find<Transform>("Classic"));
        Assert.Equal("AIRFIELD", airfield.GetComponentInChildren<Text>().text);
        Assert.True(Selected(airfield) && !Selected(harbour) && Selected(classic));
        // Choosing LongDrift and the second map moves the selection marks off Airfield and
        // Classic.
        Click("LongDrift");
        Click("RunButton(Clone)");
        Assert.False(Selected(airfield) || Selected(classic));
        Click("Run");
        Engine.Wait(1);
        Assert.Equal("Harbour", Scene);
        Assert.False(PhotonNetwork.connectedAndReady || GameModeController.Online);
        Assert.Equal(GameMode.LongDrift, GameModeController.Mode);
        var car = GarageController.CurrentCar;
        // The car spawns at the map's CarSpawner, its collider child is named Collider, and the
        // orbit camera follows the car. LongDrift scores time, so the score title is TIME.
        Assert.Equal(Find<CarSpawner>().transform.position, car.transform.position);
        Assert.Equal("Collider", car.ColliderObject.name);
        Assert.Same(car.transform, Find<OrbitCamera>().CentralPoint);
        Assert.Equal("TIME", Tmp("ScoreTitle"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HudCountsDownShowsLapsPausesAndMenuShowsAdsInTime()
    {
        Play.GarageWithFirstCar();
        Click("Accept");
        Start(GameMode.Race);
        // At 1.5 s the first light is red and the second still grey, and RCC_CarControllerV3 still
        // holds the start. At 4.4 s the cars are released with the third light green, and a second
        // later the start light is gone.
        Engine.Wait(1.5f);
        Assert.True(Shown("StartLight") && RCC_CarControllerV3.startWait);
        Assert.True(Hue("Light1") == red && Hue("Light2") == gray);
        Engine.Wait(2.9f);
        Assert.True(!RCC_CarControllerV3.startWait && Hue("Light3") == green);
        Engine.Wait(1);
        Assert.False(Shown("StartLight"));
        Assert.Equal("Lap 1/2 SCORE 0", $"{Tmp("ProgressTitle")} {Text("Progress")} {Tmp("ScoreTitle")} {Text("Score")}");
        // Pause stops time and swaps the game HUD for the pause screen; Resume restores both.
        Click("Pause");
        Assert.True(Time.timeScale == 0 && Shown("PauseScreen") && !Shown("Game"));
        Click("Resume");
        Assert.True(Time.timeScale == 1 && Shown("Game") && !Shown("PauseScreen"));
        // Menu shows the first ad and an immediate Restart shows none. A Restart after 120 s more
        // shows the second ad, so ads are spaced in time. Each pass waits 6 s for the next
        // countdown.
        foreach (var (button, shows) in new[] { ("Menu", 1), ("Restart", 1), ("Restart", 2) })
        {
            if (shows == 2) Engine.Wait(120);
            Click("Pause");
            Click(button);
            Engine.Wait(1);
            Assert.Equal($"{(button == "Menu" ? "Garage" : "Airfield")} 1 {shows}", $"{Scene} {Time.timeScale} {Appodeal.Shows}");
            if (button == "Menu") Start(GameMode.Race);
            Engine.Wait(6);
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HardBarrierHitsBlinkTheIndicatorWithCooldownAndCrushOnce()
    {
        var car = Run(GameMode.Classic);
        // A hit at speed 10, or at 20 against a checkpoint, leaves the crash indicator grey. A
        // speed-20 hit on a barrier lights it yellow for about a second.
        Hit(car, 10);
        Hit(car, 20, "CheckPoint1");
        Assert.Equal(gray, Crash);
        Hit(car);
        Assert.Equal(yellow, Crash);
        Engine.Wait(1.1f);
        Assert.Equal(gray, Crash);
        // A second hit 0.5 s after the first does not relight the indicator: 1.1 s after the first
        // hit it is grey again, so hits within the cooldown are ignored.
        Hit(car);
        Engine.Wait(0.5f);
        Hit(car);
        Engine.Wait(0.6f);
        Assert.Equal(gray, Crash);
        Engine.Wait(1);
        int crushes = 0;
        var crush = Track.instance.Crush;
        // Crush is wrapped to count its calls while still running the original. Two hard hits 2 s
        // apart call it once and show the level-complete screen.
        Track.instance.Crush = () => { crushes++; crush(); };
        for (int i = 0; i < 2; i++, Engine.Wait(2))
            Hit(car);
        Assert.True(crushes == 1 && Crash == yellow);
        Assert.True(Shown("LevelCompleteScreen") && !Shown("Game"));
    }

    [Fact]
    public void FreerideNeverCrashesAndLoopsItsCheckpoints()
    {
        var car = Run(GameMode.Freeride);
        // Five hard hits in Freeride never crash the car.
        for (int i = 0; i < 5; i++, Engine.Wait(2))
            Hit(car, 30);
        // Progress is a percentage of the three checkpoints and wraps around. After 0, 1 and 2 it
        // reads 100; passing 0 again starts a new loop at 1 of 3, shown as 33.
        Pass(car, 0, 1, 2);
        Assert.Equal("100", Text("Progress"));
        Pass(car, 0);
        Assert.Equal("33", Text("Progress"));
        Assert.True(Shown("Game") && !Track.instance.LevelStop && Crash == gray);
    }

    [Fact]
    public void OnlyThePlayersCarTakesCheckpointsInOrderAndTheLastLapPays()
    {
        var car = Run(GameMode.Race);
        Drift(car, 1);
        var coins = Coins;
        var detector = car.ColliderObject.GetComponent<CheckPointDetector>();
        // Checkpoint events first come from the car's detector, then from a barrier's collider on
        // CheckPoint1, and then from the detector again after PhotonCar is set, before the regular
        // passes.
        detector.SendMessage("OnTriggerEnter", Col("CheckPoint0"));
        Find<CheckPoint>("CheckPoint1").SendMessage("OnTriggerEnter", Col("Barrier0"));
        car.GetCarController().PhotonCar = true;
        detector.SendMessage("OnTriggerEnter", Col("CheckPoint1"));
        detector.SendMessage("OnCollisionEnter", new Collision(Col("CheckPoint1").gameObject, Vector3.zero));
        // Passing 2, 0, 1, 2 leaves the race on lap 2 of 2 without finishing; a further 0, 1, 2
        // finishes it.
        Pass(car, 2, 0, 1, 2);
        Assert.Equal("2/2", Text("Progress"));
        Assert.False(Shown("LevelCompleteScreen"));
        Pass(car, 0, 1, 2);
        Assert.True(Shown("LevelCompleteScreen"));
        // Finishing pays a tenth of the score by integer division, so 600 points pay 60 coins. Six
        // seconds later the coins label shows the total in N0 format.
        Assert.Equal(("2/2", coins + Score / 10), (Text("Progress"), Coins));
        Engine.Wait(6);
        Assert.Equal(Coins.ToString("N0"), Text("Coins"));
    }

    [Fact]
    public void RespawnGoesToTheLastCheckpointOncePerFiveSeconds()
    {
        var car = Run(GameMode.Classic);
        var (start, away) = (car.transform.position, new Vector3(3, 0, 3));
        car.transform.position = away;
        // The respawn button is reached from the pause screen. Before any checkpoint it returns
        // the car to its start.
        Click("Pause");
        Click("Respawn");
        Assert.Equal(start, car.transform.position);
        Pass(car, 0);
        car.transform.position = away;
        car.GetRigidbody().velocity = Vector3.one;
        // A second respawn within five seconds of the first does nothing.
        Click("Respawn");
        Assert.Equal(away, car.transform.position);
        // Backdating the private _lastRespawn by five seconds allows the next respawn. It moves
        // the car to the last checkpoint passed and stops it.
        Build.Set(Find<TrackCanvas>(), "_lastRespawn", DateTime.UtcNow.AddSeconds(-5));
        Click("Respawn");
        Assert.Equal(Find<CheckPoint>("CheckPoint0").transform.position, car.transform.position);
        Assert.Equal(Vector3.zero, car.GetRigidbody().velocity);
    }

    [Fact]
    public void PauseFreezesTimeOnlyOfflineAndKeepsResultScreens()
    {
        Run(GameMode.Classic);
        // Losing application focus pauses an offline run.
        Engine.Broadcast("OnApplicationPause", true);
        Assert.True(Time.timeScale == 0 && Shown("PauseScreen"));
        Click("Resume");
        var hud = Find<TrackCanvas>();
        // A result screen such as OpponentWait stays up when a pause comes, and the pause screen
        // does not cover it.
        hud.SetMode("OpponentWait");
        hud.Pause(true);
        Assert.True(Shown("OpponentWaitScreen") && !Shown("PauseScreen"));

        // The second half goes online by hand: connect, create a room, set Online and load the
        // map.
        Play.GarageWithFirstCar();
        PhotonNetwork.ConnectUsingSettings("1");
        Engine.Step(3);
        PhotonNetwork.CreateRoom("Room", new RoomOptions { MaxPlayers = 4 }, null);
        Engine.Step(3);
        GameModeController.Online = true;
        LoaderUI.instance.LoadScene("Airfield");
        Engine.Wait(6);
        // Online, the HUD shows chat and respawn but no score box or restart, and pausing keeps
        // time running.
        Assert.True(Shown("Chat") && Shown("Respawn"));
        Assert.False(Shown("ScoreBox") || Find<Button>("Restart").gameObject.activeSelf);
        Click("Pause");
        Assert.True(Time.timeScale == 1 && Shown("PauseScreen"));
        // Menu leaves the room and turns Online off on the way to the garage.
        Click("Menu");
        Engine.Wait(1);
        Assert.True(!PhotonNetwork.inRoom && !GameModeController.Online && Scene == "Garage");
    }

    [Fact]
    public void DriftIsScoredFromVelocityVersusHeadingForTheTrack()
    {
        var car = Run(GameMode.Classic);
        var info = Find<Animation>("DriftInfo");
        Assert.False(Shown("DistanceMeter"));
        // A one-second 30-degree slide starts the drift animation and shows about 600 points at
        // factor X1; the range allows for frame timing. The points are not added to the score yet.
        Slide(car, 10, 17.32f);
        Engine.Wait(1);
        Assert.Equal("DriftEnable", info.LastPlayed);
        Assert.Matches(@"^<#0000FF>DRIFT</color> (59\d|60\d) <#FFEB04>X1$", Tmp("DriftScore"));
        Assert.Equal(0, Score);
        // Straightening ends the drift, and its points become the score.
        Slide(car, 0, 20);
        Engine.Step();
        Assert.Equal("DriftDisable", info.LastPlayed);
        Assert.Equal(Tmp("DriftScore").Split(' ')[1], Text("Score"));
    }

    [Fact]
    public void FactorGrowsFasterNearABarrierAndOnlyFastWideSlidesCount()
    {
        var car = Run(GameMode.Classic);
        // Messages go to the car's Proximity child, and each case is followed by a 2.1 s drift.
        // The factor ends at X2 near a checkpoint, X3 near a barrier, and X2 again after leaving
        // the barrier.
        var near = car.transform.Find("Proximity").gameObject;
        foreach (var (message, with, factor) in new[] { ("OnTriggerEnter", "CheckPoint0", "X2"),
            ("OnTriggerEnter", "Barrier0", "X3"), ("OnTriggerExit", "Barrier0", "X2") })
        {
            near.SendMessage(message, Col(with));
            Drift(car, 2.1f);
            Assert.EndsWith(factor, Tmp("DriftScore"));
        }
        var score = Score;
        // A slow slide of (4, 1) and a nearly straight one of (1, 20) add nothing to the score.
        Slide(car, 4, 1);
        Engine.Wait(1);
        Slide(car, 1, 20);
        Engine.Wait(1);
        Slide(car, 0, 0);
        Engine.Step();
        Assert.Equal(score, Score);
    }

    [Fact]
    public void RewardNeedsAVideoPulsesShrinksAndOnlyAFinishedVideoPaysOnceMore()
    {
        // Without ad consent the reward button is not offered.
        Finish(false);
        Assert.False(Shown("Reward"));
        Finish();
        // Money and Coins are read right after the finish so the extra reward can be compared with
        // what the run paid.
        var (paid, coins) = (Money, Coins);
        Engine.Step();
        // The test sleeps 100 ms of real time before stepping. The reward bar is then between 1
        // and 199 wide, and the button pulses above scale 1.
        Thread.Sleep(100);
        Engine.Wait(0.2f);
        Assert.Equal("Double reward", Tmp("RewardText"));
        Assert.InRange(((RectTransform)Find<Transform>("RewardBar")).sizeDelta.x, 1, 199);
        Assert.True(Find<RewardButton>().transform.localScale.x > 1.01f);
        // A video that does not finish pays nothing.
        Find<Button>("Reward").Click();
        AdController.ShowComplete(false);
        Engine.Step(2);
        Assert.Equal(coins, Coins);
        // Two more Reward clicks pay the run's money only once, which doubles Money.
        for (int i = 0; i < 2; i++, Engine.Step(2))
            Click("Reward");
        Assert.Equal(coins + paid, Coins);
        Assert.Equal(2 * paid, Money);
        // Backdating _startTime by five seconds ends the offer and hides the button.
        Build.Set(Find<RewardButton>(), "_startTime", DateTime.UtcNow.AddSeconds(-5));
        Engine.Step(2);
        Assert.False(Shown("Reward"));
    }

    [Fact]
    public void LeaderboardRowFormatsRankNameScoreAndMarksThePlayer()
    {
        // A 2.2 s drift in LongDrift shows whole seconds in the drift label. The score shows the
        // time as minutes, seconds and four-digit milliseconds.
        Drift(Run(GameMode.LongDrift, harbour: true), 2.2f);
        Assert.Equal("<#0000FF>DRIFT</color> 2 <#FFEB04>SEC", Tmp("DriftScore"));
        Assert.Matches(@"^00:02:0[12]\d\d$", Text("Score"));
        // The leaderboard ID comes from the run's map and mode and does not follow a later change
        // of GameModeController.Map.
        Assert.Equal("Harbour_LongDrift", CarInformation.Instance.GetLeaderboardID());
        GameModeController.Map = new Map { Name = "Other" };
        Assert.Equal("Harbour_LongDrift", CarInformation.Instance.GetLeaderboardID());
        // The row is built by hand with its private text fields and colours: green for the
        // player's row, black and grey for the others.
        var go = Build.Go("ScoreRow");
        Build.Add<Image>(go);
        var row = Build.Add<ScoreTableElement>(go, "_rank", Build.Text(go.transform, "Rank"), "_name", Build.Text(go.transform, "PlayerName"),
            "_score", Build.Text(go.transform, "PlayerScore"), "_greenColor", green, "_blackColors", new[] { black, gray });
        string Row(int rank, long score, string user)
        {
            row.Initialize(rank, "Me", score, user);
            var c = row.GetComponent<Image>().color;
            return $"{Text("Rank")} {Text("PlayerName")} {Text("PlayerScore")} {(c == green ? "mine" : c == black ? "even" : "odd")}";
        }
        // 65042 ms formats as 01:05:0042, that is 1 minute, 5 s and 42 ms, and the player's ID
        // marks the row green. Rank 0 shows as X on black, and rank 1 gets grey.
        Assert.Equal("2 Me 01:05:0042 mine", Row(2, 65042, PlayFabController.PlayFabId));
        Assert.Equal("X Me 00:00:0001 even", Row(0, 1, "other"));
        // Outside time modes the score is a plain number with thousands separators.
        GameModeController.Mode = GameMode.Classic;
        Assert.Equal("1 Me 12,345 odd", Row(1, 12345, "other"));
    }

    [Fact]
    public void StatisticsRecordAFinishAndALongDriftCrashAtTheFirstHit()
    {
        Finish();
        var score = Score;
        // Rides, finishes, crushes, total score, best score and money, in that order.
        int[] Stats() => new[] { RidesCount, FinishCount, CrushCount, Scores, MaxScores, Money };
        // After one finished run, money is a tenth of the score.
        Assert.Equal(new[] { 1, 1, 0, score, score, score / 10 }, Stats());
        Click("Menu");
        Engine.Wait(1);
        Start(GameMode.LongDrift);
        Engine.Wait(6);
        // The first hard hit in LongDrift counts a crush and a second ride and leaves the scores
        // unchanged.
        Hit(GarageController.CurrentCar);
        Assert.Equal(new[] { 2, 1, 1, score, score, score / 10 }, Stats());
    }

    [Fact]
    public void StartLightInfoAndHurryUpBarWorkAsTheHudUsesThem()
    {
        Run(GameMode.Classic);
        var hud = Find<TrackCanvas>();
        // The countdown's info text shows after about a second, and SetInfo with no text hides it.
        hud.StartCountDown(3, "Get ready");
        Engine.Wait(1.1f);
        Assert.True(Shown("StartInfo") && Text("StartInfoText") == "Get ready");
        Find<StartLight>().SetInfo("");
        Assert.False(Shown("StartInfo"));
        var bar = (RectTransform)Find<Transform>("HurryUpBar");
        // HurryUp(1) shows a bar that shrinks with real time, so after a 100 ms sleep it is
        // between 1 and 299 wide.
        hud.HurryUp(1);
        Thread.Sleep(100);
        Engine.Step();
        Assert.True(Shown("HurryUp"));
        Assert.InRange(bar.sizeDelta.x, 1, 299);
        // Once the time runs out, the bar is hidden and set back to 300.
        hud.HurryUp(1);
        Thread.Sleep(1000);
        Engine.Step(2);
        Assert.False(Shown("HurryUp"));
        Assert.Equal(300, bar.sizeDelta.x);
        // HurryUpStop hides a running bar at once.
        hud.HurryUp(5);
        hud.HurryUpStop();
        Assert.False(Shown("HurryUp"));
    }
}
