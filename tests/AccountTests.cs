/*
 * xUnit tests that drive the game end to end through the host harness: each test builds a fresh
 * game, clicks controls by name, steps or waits the engine, and asserts on PlayFab, ad, tracker
 * and UI state. Start adds a Watcher before Host.Start, so the account callbacks are recorded from
 * the first one. Restart quits and starts again on the same data folder, so tests can check what
 * survives a relaunch. Dispose runs after each test and fails it if Engine.Errors holds any entry.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AppodealAds.Unity.Api;
using Facebook.Unity;
using GameAnalyticsSDK;
using Kochava;
using PlayFab;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class AccountTests : System.IDisposable
{
    public void Dispose() => Assert.Empty(Engine.Errors);

    /// <summary>
    /// Turns each PlayfabUIElement callback into a string such as "auth True" or "name Racer", in
    /// call order, so a test can compare the whole sequence at once.
    /// </summary>
    class Watcher : PlayfabUIElement
    {
        public readonly List<string> Seen = new List<string>();
        protected override void AuthenticateComplete(bool success) => Seen.Add("auth " + success);
        protected override void Synchronization(bool active) => Seen.Add("sync " + active);
        protected override void NameUpdate(string name) => Seen.Add("name " + name);
    }

    /// <summary>
    /// The game is built with its start flag false, so the offline switch and the Watcher are in
    /// place before Host.Start runs. DontDestroyOnLoad keeps the Watcher through scene loads, such
    /// as the move to Shop.
    /// </summary>
    static Watcher Start(string folder = null, bool offline = false)
    {
        Fresh.Game(folder, false);
        PlayFabClientAPI.Offline = offline;
        var watcher = new GameObject("Watcher").AddComponent<Watcher>();
        Object.DontDestroyOnLoad(watcher);
        Host.Start();
        return watcher;
    }

    static bool Active(string control) => Fresh.Find<Selectable>(control).interactable;
    static string PopUp => Fresh.Find<Text>("PopUpText").text;

    /// <summary>
    /// Engine.DataPath is read after Engine.Quit and passed back in, so the new run reuses the old
    /// run's data folder.
    /// </summary>
    static Watcher Restart(bool offline = false)
    {
        Engine.Quit();
        return Start(Engine.DataPath, offline);
    }

    [Fact]
    public void LoginSendsANewPlayersCoinsAndTakesAKnownPlayersBalanceAndInventory()
    {
        var watcher = Start();
        Assert.True(PlayFabController.LoggedIn);
        // For a new player the test expects a failure first, then one sync round, then success and
        // an empty name, which is what "name " shows.
        Assert.Equal(new[] { "auth False", "sync True", "sync False", "auth True", "name " }, watcher.Seen);
        var sync = Assert.Single(PlayFabClientAPI.CloudScriptCalls);
        Assert.Equal("synchronizeCoins", sync.FunctionName);
        // The new player's 10000 starting coins are sent to the server once; the known player's
        // restart below makes no such call.
        Assert.Equal("{ someValue = 10000 }", sync.FunctionParameter.ToString());
        Assert.Contains("PlayFab cloud script synchronizeCoins: ", Debug.Lines);
        // Setting the server side directly lets the restart show whether login reads balance and
        // inventory back: 2500 coins, shown as "2,500", and RemoveAD owned.
        PlayFabClientAPI.SetVirtualCurrency(PlayFabController.PlayFabId, "CN", 2500);
        PlayFabClientAPI.AddInventoryItem(PlayFabController.PlayFabId, "RemoveAD");

        watcher = Restart();
        Assert.Empty(PlayFabClientAPI.CloudScriptCalls);
        Assert.Equal("2,500", Fresh.Find<Text>("Coins").text);
        Assert.True(AdController.RemoveAD);
        Assert.Equal("auth True", watcher.Seen[3]);
    }

    [Fact]
    public void AFailedLoginStillStartsTheGameLoggedOut()
    {
        var watcher = Start(offline: true);
        Assert.False(PlayFabController.LoggedIn);
        Assert.Equal("Shop", Fresh.Scene);
        Assert.Equal(new[] { "auth False", "auth False" }, watcher.Seen);
        Assert.Equal(10000, CoinsController.Coins);
    }

    [Fact]
    public void ConsentIsAskedOnceInitialisesAdsOnceAndReachesTheTracker()
    {
        Fresh.Game();
        Assert.True(Fresh.Shown("ConsentPanel"));
        Assert.False(Appodeal.Initialized);
        Fresh.Click("Decline");
        Assert.False(Fresh.Shown("ConsentPanel"));
        Assert.True(Appodeal.Initialized);
        Assert.False(Appodeal.HasConsent);

        // Asking again after a decline: Accept reaches the tracker at once, but Appodeal keeps the
        // earlier answer until the restart, where it starts with consent and the panel is not
        // shown.
        Tracker.ConsentStatusChangeHandler();
        Assert.True(Fresh.Shown("ConsentPanel"));
        Fresh.Click("Accept");
        Assert.False(Appodeal.HasConsent);
        Assert.True(Tracker.ConsentGranted);

        Restart();
        Assert.False(Fresh.Shown("ConsentPanel"));
        Assert.True(Appodeal.HasConsent);
        Assert.True(Tracker.ConsentGranted);
    }

    [Fact]
    public void ChangeNameRefusesEmptyAndBadNamesAndKeepsANewOne()
    {
        Play.GarageWithFirstCar();
        Fresh.Click("OpenChangeName");
        // An empty name and a name hiding a bad word behind case and separators both get the same
        // refusal; Cancel is clicked before the next try.
        foreach (var bad in new[] { "", "The I.d-i*ot" })
        {
            Fresh.Set("Name", bad);
            Fresh.Click("SetName");
            Assert.Equal("This name cannot be used.", PopUp);
            Fresh.Click("Cancel");
        }
        // Offline, SetName reports the unreachable server after one step. Back online, clicking
        // SetName again without refilling the field succeeds, so the typed name is kept.
        PlayFabClientAPI.Offline = true;
        Fresh.Set("Name", "Racer");
        Fresh.Click("SetName");
        Engine.Step();
        Assert.Equal("Could not reach the PlayFab server", PopUp);
        PlayFabClientAPI.Offline = false;
        Fresh.Click("SetName");
        Engine.Step();
        Assert.False(Fresh.Shown("ChangeName"));
        Assert.Equal("Racer", PlayFabController.UserTitleInfo.DisplayName);

        var watcher = Restart();
        Fresh.Click("OpenChangeName");
        Assert.Equal("Racer", Fresh.Find<Text>("NameText").text);
        Assert.Equal("name Racer", watcher.Seen.Last());
        // After the restart the stored name is shown and reaches the Watcher last; submitting it
        // unchanged leaves ChangeName open even after three steps.
        Fresh.Click("SetName");
        Engine.Step(3);
        Assert.True(Fresh.Shown("ChangeName"));
    }

    static void Fill(string user, string email, string password, string confirm)
    {
        Fresh.Set("Username", user);
        Fresh.Set("Email", email);
        Fresh.Set("Password", password);
        Fresh.Set("PasswordConfirm", confirm);
        Fresh.Click("Register");
    }

    [Fact]
    public void RegisterLinksAnEmailAndFacebookAndLocksThem()
    {
        Play.GarageWithFirstCar();
        Fresh.Click("OpenRegister");
        Fill("racer", "racer@example.org", "secret1", "secret1");
        Assert.Equal("Your email is linked.", PopUp);
        Assert.False(Fresh.Shown("Info"));
        Assert.False(Fresh.Shown("Register"));

        Fresh.Click("OpenRegister");
        Assert.False(Active("Register") || Active("Username"));
        // The email link above is answered without an Engine.Step, while the Facebook link needs
        // two steps before its popup shows.
        Fresh.Click("Facebook");
        Engine.Step(2);
        Assert.Equal("Your Facebook account is linked.", PopUp);

        Restart();
        Fresh.Click("OpenRegister");
        Assert.False(Active("Register") || Active("Facebook"));
    }

    [Fact]
    public void RegisterChecksItsFieldsAndShowsTheServersError()
    {
        Play.GarageWithFirstCar();
        Fresh.Click("OpenRegister");
        Fill("racer", "racer@example.org", "secret1", "secret1");
        Engine.Step();
        var folder = Engine.DataPath;
        Engine.Quit();
        // The first run registers "racer". The second run starts on the same folder with device-id
        // deleted, and the test expects "RACER" to be refused as not available there, so the name
        // check ignores case.
        File.Delete(Path.Combine(folder, "device-id"));
        Start(folder);
        Fresh.Click("OpenRegister");
        // Each row fails one check: an empty email, a five-letter password, a two-letter name, and
        // passwords that differ.
        foreach (var (user, email, password, confirm, error) in new[] {
            ("racer", "", "secret1", "secret1", "Fill in every field."),
            ("racer", "r@example.org", "short", "secret1", "The password is too short."),
            ("ra", "r@example.org", "secret1", "secret1", "The name is too short."),
            ("racer", "r@example.org", "secret1", "secret2", "The passwords do not match.") })
        {
            Fill(user, email, password, confirm);
            Assert.Equal(error, PopUp);
        }
        // After the failed tries the username stays filled while both password fields are emptied.
        Assert.Equal(new[] { "racer", "", "" }, new[] { "Username", "Password", "PasswordConfirm" }.Select(f => Fresh.Find<InputField>(f).text));
        Fill("RACER", "r@example.org", "secret1", "secret1");
        Engine.Step();
        Assert.Equal("Username not available", PopUp);
        Assert.False(Fresh.Shown("Info"));
        Assert.False(PlayFabController.EmailConnect);
    }

    [Fact]
    public void TheShopWindowPaysForAFinishedVideoAndOpensTheSocialLinks()
    {
        Play.GarageWithFirstCar();
        Fresh.Click("OpenDonate");
        // Video stays disabled until consent is accepted and a second has passed. It is disabled
        // again while playing, and its reward of 1000 coins (10000 to 11000) arrives after one
        // step, with an addReward cloud call.
        Engine.Wait(1);
        Assert.False(Active("Video"));
        Fresh.Click("Accept");
        Engine.Wait(1);
        Fresh.Click("Video");
        Assert.False(Active("Video"));
        Engine.Step();
        Assert.Equal(11000, CoinsController.Coins);
        Assert.Equal("addReward", PlayFabClientAPI.CloudScriptCalls.Last().FunctionName);
        Fresh.Click("Instagram");
        Fresh.Click("VK");
        Assert.Equal(2, Application.OpenedURLs.Count);
        Assert.True(Active("SmallPack") && Active("RemoveAD"));
    }

    [Fact]
    public void LoggedOutPlayersCannotBuyWatchOrOpenTheAccountWindowsUntilALogin()
    {
        Play.GarageWithFirstCar();
        Restart(offline: true);
        Fresh.Click("Accept");
        Fresh.Click("OpenDonate");
        Engine.Wait(1);
        // DoesNotContain with a predicate passes only when none of these controls is interactable.
        // After an online login and one second, the two account buttons come back.
        Assert.DoesNotContain(new[] { "Video", "RemoveAD", "SmallPack", "BigPack", "OpenChangeName", "OpenRegister" }, Active);
        PlayFabClientAPI.Offline = false;
        PlayFabController.Login(null, true);
        Engine.Wait(1);
        Assert.True(Active("OpenChangeName") && Active("OpenRegister"));
    }

    [Fact]
    public void APaidPurchaseAddsItsGoodsAndSaysThanks()
    {
        Play.GarageWithFirstCar();
        Fresh.Click("OpenDonate");
        Fresh.Click("BigPack");
        Engine.Step();
        // Store.Paid is false at first, so the BigPack purchase closes the window with no thanks
        // and no coins. Once paid, the same purchase adds 50000 coins (10000 to 60000).
        Assert.False(Fresh.Shown("Donate") || Fresh.Shown("ThankYouPopUp"));
        Assert.Equal(10000, CoinsController.Coins);

        Store.Paid = true;
        Fresh.Click("OpenDonate");
        Fresh.Click("BigPack");
        Engine.Step();
        Assert.True(Fresh.Shown("ThankYouPopUp"));
        Assert.False(Fresh.Shown("Donate"));
        Assert.Equal(60000, CoinsController.Coins);
        Fresh.Click("OK");
        Fresh.Click("OpenDonate");
        Fresh.Click("RemoveAD");
        Engine.Step();
        Assert.True(AdController.RemoveAD);
        Fresh.Click("OpenDonate");
        Assert.False(Active("RemoveAD"));
    }

    [Fact]
    public void AdsWaitTheirTimeoutCountShowsAndRemoveAdsBlocksInterstitialsOnly()
    {
        Fresh.Game();
        Fresh.Click("Accept");
        // The test expects true at once, false AD_SHOW_TIMEOUT - 1 seconds later, and true again
        // one second past the timeout.
        Assert.True(AdController.TimeToShow(AdType.Interstitial));
        Engine.Wait(Globals.AD_SHOW_TIMEOUT - 1);
        Assert.False(AdController.TimeToShow(AdType.Interstitial));
        Engine.Wait(2);
        Assert.True(AdController.TimeToShow(AdType.Interstitial));

        var closed = new List<bool>();
        for (int i = 0; i < 4; i++)
        {
            AdController.Show(AdType.Interstitial, "LevelComplete", closed.Add);
            Engine.Step();
        }
        // All four shows call back with true, yet only three ADShow:Interstitial analytics events
        // are expected.
        Assert.Equal(new[] { true, true, true, true }, closed);
        Assert.Equal(3, GameAnalytics.Events.Count(e => e.StartsWith("ADShow:Interstitial")));
        AdController.RemoveAD = true;
        AdController.Show(AdType.Interstitial, "LevelComplete", closed.Add);
        AdController.Show(AdType.RewardedVideo, "Reward", closed.Add);
        Engine.Step();
        // After RemoveAD is set, the two calls add only one callback and leave Appodeal.Shows at
        // five.
        Assert.Equal(5, Appodeal.Shows);
        Assert.Equal(5, closed.Count);
    }

    [Fact]
    public void BadWordsAreFoundThroughCaseAndSeparators()
    {
        Fresh.Game(start: false);
        Assert.True(BadWords.Check("IDIOT"));
        Assert.True(BadWords.Check("you s.t-u*p&i$ d"));
        Assert.False(BadWords.Check("Racer 42"));
    }

    [Fact]
    public void InternetConnectionChecksTheServer()
    {
        Fresh.Game();
        // Binding port 0 lets the system pick a free port; the listener is stopped at once so that
        // HttpListener can take that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        UnityWebRequest.UrlMap = _ => url;
        var server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        // The server answers one request only; after Close, the second check is expected to fail.
        Task.Run(async () => (await server.GetContextAsync()).Response.Close());
        Assert.True(Check());
        server.Close();
        Assert.False(Check());
    }

    /// <summary>
    /// Steps the engine up to 500 times with 10 ms sleeps between, about five seconds, until the
    /// callback fires. With no answer by then it returns null, which fails Assert.True and
    /// Assert.False alike.
    /// </summary>
    static bool? Check()
    {
        bool? up = null;
        InternetConnection.Check(ok => up = ok);
        for (int i = 0; i < 500 && up == null; i++)
        {
            Engine.Step();
            Thread.Sleep(10);
        }
        return up;
    }

    [Fact]
    public void FacebookIsInitialisedAndActivatedAtStart()
    {
        Fresh.Game();
        Assert.True(FB.IsInitialized && FB.AppActivated);
    }
}
