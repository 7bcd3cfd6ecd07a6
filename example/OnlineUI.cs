using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>The garage's online panels: the server list, the room password window and the room-create window.</summary>
public static partial class Scenes
{
    static partial void OnlinePanels(Transform canvas, List<Panel> panels)
    {
        var panel = Panel(canvas, "ServerList", panels);
        var p = panel.transform;
        var wait = Go("WaitBlocker", p, false);
        Text(wait.transform, "WaitText", ScriptLocalization.Get("LOADING"));
        var tryAgain = Go("TryAgainBlocker", p, false);
        Text(tryAgain.transform, "TryAgainText", ScriptLocalization.Get("CONNECT_FAILED"));
        var list = Go("List", p, false);
        var l = list.transform;
        var mode = Dropdown(l, "ModeFilter");
        var map = Dropdown(l, "MapFilter");
        var content = Go("Rooms", l).transform;

        // The password window: its check against the room's password joins or refuses.
        var window = Go("PasswordWindow", p, false);
        var passwordWindow = Add<RoomPasswordWindow>(window, "_passwordField", Input(window.transform, "RoomPassword"));
        Button(window.transform, "Join", passwordWindow, "Join");
        Button(window.transform, "Close", passwordWindow, "Close");

        // The room-create window: deposit for a Duel, else the players count.
        var create = Go("RoomCreate", p, false);
        var c = create.transform;
        var fade = Add<FadeBackgroundAnimation>(create);
        var roomCreate = Add<RoomCreate>(create, "_modeDropdown", Dropdown(c, "Mode"), "_mapDropdown", Dropdown(c, "Map"),
            "_depositInput", PlusMinus(c, "Deposit", true, 0, Globals.MAX_DEPOSIT, 5000),
            "_playersCountInput", PlusMinus(c, "Players", false, 2, 8, 1),
            "_nameField", Input(c, "RoomName"), "_password", Input(c, "Password"));
        Button(c, "Create", roomCreate, "Create");
        Button(c, "Close", fade, "Hide");
        var open = Button(l, "OpenRoomCreate", () => create.SetActive(true));

        var server = Add<ServerList>(panel, "_waitBlocker", wait, "_tryAgainBlocker", tryAgain, "_serverList", list,
            "_roomListTransform", content, "_linePrefab", Assets.RoomLine, "_modeDropdown", mode, "_mapsDropdown", map,
            "_playersCount", Text(l, "PlayersOnline"), "_passwordWindow", window, "_roomCreate", fade,
            "_enableOnConnected", new Selectable[] { mode, map, open });
        Button(tryAgain.transform, "TryAgain", server, "TryAgain");
        Button(p, "Back", server, "Back");
    }

    /// <summary>A number input with its Plus and Minus buttons and value text, under a parent that its window shows or hides.</summary>
    static PlusMinusInput PlusMinus(Transform parent, string name, bool active, int min, int max, int step)
    {
        var input = Go(name + "Input", Go(name, parent, active).transform);
        Button(input.transform, "Plus");
        Button(input.transform, "Minus");
        return Add<PlusMinusInput>(input, "_valueText", Text(input.transform, name + "Value", min.ToString()), "_min", min, "_max", max, "_step", step);
    }
}
