/*
 * Drives the garage's online screens against the host's PhotonNetwork, which lets a test add other
 * players' rooms and players and make the next connect fail. Open adds the rooms and then opens
 * the server list, waiting half a second for the connect and lobby that the list needs. Create
 * fills the room-create window and waits two seconds for the room. Room lists are read back as
 * text lines, and the checks compare the loaded scene, the client state, pop-up texts and the
 * room's custom properties.
 */
using System.Linq;
using ExitGames.Client.Photon;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineTests
{
    static string T(string name) => Fresh.Find<Text>(name).text;
    static bool On(string name) => Fresh.Find<Transform>(name).gameObject.activeInHierarchy;
    /// <summary>
    /// Null while the pop-up window is hidden, so comparing it with an expected text also checks
    /// that the pop-up opened.
    /// </summary>
    static string PopUp => On("PopUpWindow") ? T("PopUpText") : null;
    static ClientState State => PhotonNetwork.connectionStateDetailed;

    /// <summary>
    /// The keys are the room custom properties that the list and the created room use. With the
    /// defaults a room has no deposit and no password and is listed without a lock.
    /// </summary>
    static Hashtable Room(string name, string map, string mode, int deposit = 0, string password = "") =>
        new Hashtable { ["displayname"] = name, ["map"] = map, ["mode"] = mode, ["deposit"] = deposit, ["password"] = password };

    // Opens the garage's server list on rooms of other players (one player of four each).
    static void Open(params Hashtable[] rooms)
    {
        // Rooms are named r0, r1 and so on in argument order, which later checks of
        // PhotonNetwork.room.Name rely on.
        for (int i = 0; i < rooms.Length; i++)
            PhotonNetwork.AddRemoteRoom("r" + i, rooms[i], 1, 4);
        Fresh.Click("OpenServerList");
        Engine.Wait(0.5f);
    }

    /// <summary>
    /// Each line joins the row's texts with spaces and adds lock when the row's Lock child is
    /// active, for example "Racers Harbour Race 1/4 lock".
    /// </summary>
    static string[] Lines() => Fresh.Find<Transform>("Rooms").GetComponentsInChildren<RoomListString>()
        .Select(l => string.Join(" ", l.GetComponentsInChildren<Text>().Select(t => t.text)) + (l.transform.Find("Lock").gameObject.activeSelf ? " lock" : "")).ToArray();

    static void Line(int i)
    {
        // Clicks the row button at that child index and steps a frame so the click's handlers run.
        // Indexes follow the order in which the rooms were added.
        Fresh.Find<Transform>("Rooms").GetChild(i).GetComponent<Button>().Click();
        Engine.Step();
    }

    // Fills the room-create window with the touches and creates the room.
    static void Create(params string[] touches)
    {
        Fresh.Click("OpenRoomCreate");
        // Host.Play returns a message such as "no active button Undo" when a touch cannot be done,
        // so each touch must return an empty reply.
        foreach (var touch in touches)
            Assert.Equal("", Host.Play(touch));
        Fresh.Click("Create");
        Engine.Wait(2);
    }

    static string[] Messages() => Fresh.Find<Transform>("Messages").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

    [Fact]
    public void TheServerListConnectsThenListsTheRoomsWithThePlayersOnline()
    {
        Play.GarageWithFirstCar();
        PhotonNetwork.AddRemoteRoom("a", Room("Drifters", "Airfield", "Freeride"), 3, 8);
        Fresh.Click("OpenServerList");
        // While connecting, the wait blocker covers the list. After 0.5 s the list is shown and
        // the client is in the lobby.
        Assert.True(On("WaitBlocker") && !On("List"));
        Engine.Wait(0.5f);
        Assert.True(On("List") && !On("WaitBlocker") && PhotonNetwork.insideLobby);
        Assert.Equal("PLAYERS ONLINE: 4", T("PlayersOnline"));
        // The remote room with 3 of 8 players is listed by name, map, mode and player count.
        Assert.Equal(new[] { "Drifters Airfield Freeride 3/8" }, Lines());
        // Back closes the list and leaves the lobby.
        Fresh.Click("Back");
        Assert.False(On("ServerList") || PhotonNetwork.insideLobby);
    }

    [Fact]
    public void ACreatedRoomCarriesItsSettingsIsListedAndItsMapLoadsOnceThePlayersAreIn()
    {
        Play.GarageWithFirstCar();
        PlayFabController.UpdateName("Rider", null);
        Open();
        // With no mode chosen the room is a duel: one Plus sets a 5000 deposit. The room is named
        // after the player, holds two players and is visible.
        Create("click Plus", "set Map Harbour", "set Password pw");
        Assert.Equal("Garage", Fresh.Scene);
        Assert.Equal("Waiting for players...", T("InfoText"));
        var p = PhotonNetwork.room.CustomProperties;
        Assert.Equal(("Duel: Rider", "Harbour", "Duel", 5000, "pw", 2, true), ((string)p["displayname"], (string)p["map"], (string)p["mode"], (int)p["deposit"], (string)p["password"], PhotonNetwork.room.MaxPlayers, PhotonNetwork.room.IsVisible));
        // The map loads only once a second player joins, and the game is then online.
        PhotonNetwork.AddRemotePlayer("Ann");
        Engine.Wait(1);
        Assert.Equal("Harbour", Fresh.Scene);
        Assert.True(GameModeController.Online);
        Fresh.Click("Pause");
        Fresh.Click("Menu");
        Engine.Wait(1);
        // Back in the garage, the list shows this room with its deposit in thousands format and a
        // lock for its password.
        Open();
        Assert.Equal(new[] { "Duel: Rider Harbour Duel 5,000 lock" }, Lines());
    }

    [Fact]
    public void ChoosingARoomFadesShowsTheConnectingTextAndJoinsIt()
    {
        Play.GarageWithFirstCar();
        Open(Room("Racers", "Harbour", "Race"));
        Line(0);
        // Choosing a row starts the fade before joining.
        Assert.True(On("Fade"));
        Engine.Wait(0.28f); // the 0.3 s fade less the click's frame: joining, not yet joined
        Assert.Equal(("Joining the room...", ClientState.Joining), (T("InfoText"), State));
        // Once joined, the room's map and mode are loaded.
        Engine.Wait(1);
        Assert.Equal(("Harbour", "r0", GameMode.Race), (Fresh.Scene, PhotonNetwork.room.Name, GameModeController.Mode));
    }

    [Fact]
    public void TheRoomChatShowsTheRoomPlayersAndMessagesInTheSendersColour()
    {
        Play.GarageWithFirstCar();
        PlayFabController.UpdateName("Rider", null);
        Open();
        // In Freeride, Plus raises the player limit instead of the deposit, here to 3. The set
        // name is shown as the room name next to the player count.
        Create("set Mode Freeride", "click Plus", "set RoomName Evening ride");
        Assert.Equal(("Airfield", "Evening ride", "PLAYERS: 1/3"), (Fresh.Scene, T("RoomName"), T("PlayersCount")));
        // A join, a sent message and a leave each add one chat line. System lines are white, and
        // the player's line uses RoomChat's private _clientColor written straight into the colour
        // tag.
        PhotonNetwork.AddRemotePlayer("Ann");
        Fresh.Set("Message", "hello");
        Fresh.Click("Send");
        PhotonNetwork.RemoveRemotePlayer("Ann");
        Engine.Step();
        var colour = Build.Get(Fresh.Find<RoomChat>(), "_clientColor");
        Assert.Equal(new[] { "<color=#FFFFFF>System</color>: Ann joined.", $"<color=#{colour}>Rider</color>: hello", "<color=#FFFFFF>System</color>: Ann left." }, Messages());
        // Sending clears the message field, and the count drops back once the other player leaves.
        Assert.Equal(("PLAYERS: 1/3", ""), (T("PlayersCount"), Fresh.Find<InputField>("Message").text));
    }

    [Fact]
    public void TheOnlineCarCarriesItsSaveAndShowsThePlayersName()
    {
        var car = Play.GarageWithFirstCar();
        PlayFabController.UpdateName("Rider", null);
        // The chassis colour is saved to the car and the garage before going online, so the save
        // sent with the spawned car carries it.
        car.GetController<ColorController>().Paint(PartType.Chassis, 1, Color.green);
        car.Save();
        GarageController.SaveGarage();
        Open();
        Create("set Mode Freeride");
        var online = GarageController.CurrentCar;
        Assert.Equal(("Airfield", "Car_Sedan(Clone)"), (Fresh.Scene, online.name));
        // The online car is spawned with the garage save as its first instantiation datum, and its
        // colour is rebuilt from that save.
        Assert.Equal(car.GarageObj.Save, online.GetComponent<PhotonView>().instantiationData[0]);
        Assert.Equal(Color.green, online.GetController<ColorController>().GetColor(PartType.Chassis, 1));
        var label = online.GetComponentInChildren<CarNickname>(true);
        Assert.True(label.gameObject.activeInHierarchy);
        Assert.Equal("Rider", label.GetComponent<TMP_Text>().text);
        // Turning ShowNickName off hides the label at once, without a frame step.
        GameSettings.ShowNickName = false;
        Assert.False(label.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheFiltersKeepTheMatchingRoomsAndPasswordRoomsShowALock()
    {
        Play.GarageWithFirstCar();
        // All three rooms are listed at first, and each filter change gets 0.2 s to rebuild the
        // list.
        Open(Room("Drifters", "Airfield", "Freeride"), Room("Racers", "Harbour", "Race", 0, "pw"), Room("Duel: Ann", "Airfield", "Duel", 2000));
        Assert.Equal(new[] { "Drifters Airfield Freeride 1/4", "Racers Harbour Race 1/4 lock", "Duel: Ann Airfield Duel 2,000" }, Lines());
        Fresh.Set("ModeFilter", "Race");
        Engine.Wait(0.2f);
        Assert.Equal(new[] { "Racers Harbour Race 1/4 lock" }, Lines());
        // "---" clears the mode filter. Filters combine, so Airfield with Duel leaves only the
        // duel room.
        Fresh.Set("ModeFilter", "---");
        Fresh.Set("MapFilter", "Airfield");
        Engine.Wait(0.2f);
        Assert.Equal(new[] { "Drifters Airfield Freeride 1/4", "Duel: Ann Airfield Duel 2,000" }, Lines());
        Fresh.Set("ModeFilter", "Duel");
        Engine.Wait(0.2f);
        Assert.Equal(new[] { "Duel: Ann Airfield Duel 2,000" }, Lines());
    }

    [Fact]
    public void AFailedConnectionShowsTheErrorAndTryAgainConnects()
    {
        Play.GarageWithFirstCar();
        // With the connect failing, a single frame shows the try-again blocker and the error
        // pop-up instead of the list.
        PhotonNetwork.FailNextConnect = true;
        Fresh.Click("OpenServerList");
        Engine.Step();
        Assert.True(On("TryAgainBlocker") && !On("WaitBlocker") && !On("List"));
        Assert.Equal("COULD NOT CONNECT TO THE SERVER.", PopUp);
        // Try again shows the wait blocker and connects within the usual 0.5 s.
        Fresh.Click("TryAgain");
        Assert.True(On("WaitBlocker") && !On("TryAgainBlocker"));
        Engine.Wait(0.5f);
        Assert.True(On("List") && PhotonNetwork.insideLobby);
    }

    [Fact]
    public void ARoomIsCreatedOnlyWithAnAllowedNameAndADepositTheCoinsCover()
    {
        Play.GarageWithFirstCar();
        Open();
        Fresh.Click("OpenRoomCreate");
        // Each bad case shows an error pop-up and leaves the client in the lobby: an empty name, a
        // name the filter rejects, and three Plus clicks that raise the duel deposit to 15000,
        // above the 10000 coins.
        foreach (var (name, error) in new[] { ("", "Enter a room name."), ("s.t-u p*id", "The room name is not allowed."), ("Duel", "You have fewer coins than the deposit.") })
        {
            Fresh.Set("RoomName", name);
            if (name == "Duel")
                for (int i = 0; i < 3; i++)
                    Fresh.Click("Plus");
            Fresh.Click("Create");
            Engine.Step(2);
            Assert.Equal((error, ClientState.JoinedLobby), (PopUp, State));
        }
        // The Plus clicks still count, so one Minus brings the deposit down to 10000, which the
        // coins cover, and the room is created.
        Fresh.Click("Minus");
        Fresh.Click("Create");
        Engine.Step(2);
        Assert.Equal(10000, (int)PhotonNetwork.room.CustomProperties["deposit"]);
    }

    [Fact]
    public void ADuelAboveTheCoinsDoesNothingAndAPasswordRoomJoinsOnlyWithItsPassword()
    {
        Play.GarageWithFirstCar();
        // The full room is added first, so row 0 is the full room, row 1 the 20000 duel and row 2
        // the password room.
        PhotonNetwork.AddRemoteRoom("full", Room("Full", "Airfield", "Race"), 2, 2);
        Open(Room("Duel: Ann", "Airfield", "Duel", 20000), Room("Club", "Harbour", "Freeride", 0, "pw"));
        // Choosing a duel whose deposit is above the coins does nothing: no fade, no password
        // window, and the client stays in the lobby.
        Line(1);
        Engine.Wait(0.5f);
        Assert.False(On("Fade") || On("PasswordWindow"));
        Assert.Equal(ClientState.JoinedLobby, State);
        // Joining the full room fails, and the pop-up shows the join error code.
        Line(0);
        Engine.Wait(0.5f);
        Assert.Equal("COULD NOT JOIN THE ROOM: 32765", PopUp);
        Line(2);
        // A password room asks for its password. A wrong one shows an error and stays in the
        // lobby; the right one joins like any row.
        Assert.True(On("PasswordWindow"));
        Fresh.Set("RoomPassword", "no");
        Fresh.Click("Join");
        Engine.Step();
        Assert.Equal(("Wrong password.", ClientState.JoinedLobby), (PopUp, State));
        Fresh.Set("RoomPassword", "pw");
        Fresh.Click("Join");
        Engine.Wait(0.28f);
        Assert.Equal(("Joining the room...", ClientState.Joining), (T("InfoText"), State));
        Engine.Wait(1);
        Assert.Equal(("Harbour", "r1"), (Fresh.Scene, PhotonNetwork.room.Name));
    }

    [Fact]
    public void TheChatSendsNoEmptyOrBadMessagesAndKeepsTheLastFive()
    {
        Play.GarageWithFirstCar();
        Open();
        Create("set Mode Freeride");
        // An empty send and a message the filter rejects add no chat lines.
        Fresh.Click("Send");
        Fresh.Set("Message", "you i.d-iot");
        Fresh.Click("Send");
        Engine.Step();
        Assert.Empty(Messages());
        // After six messages only the last five are kept; splitting on ": " drops the coloured
        // sender prefix.
        for (int i = 1; i <= 6; i++)
        {
            Fresh.Set("Message", "m" + i);
            Fresh.Click("Send");
        }
        Engine.Step();
        Assert.Equal(new[] { "m2", "m3", "m4", "m5", "m6" }, Messages().Select(m => m.Split(": ").Last()));
    }
}
