/*
 * Builds the garage's account windows on the canvas. Window creates a window, gives it a Back
 * button bound to a FadeBackgroundAnimation, and puts its "Open" button on the canvas. Field adds
 * an input and a text child that mirrors what the input holds. AccountWindows then wires the name,
 * register, coin-shop and thank-you objects to their components. The ThankYou popup takes a
 * PopUpAnimation added to the shop window, so the shop must be built before it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>The garage's account windows: name, sign-in links, the coin shop and the purchase thanks.</summary>
public static partial class Scenes
{
    /// <summary>A window over a faded background: its menu button "Open{name}" shows it, Back hides it.</summary>
    private static GameObject Window(Transform canvas, string name, string title)
    {
        var window = Go(name, canvas, false);
        Text(window.transform, name + "Title", title);
        // Back is bound by method name to Hide on the FadeBackgroundAnimation added here, which
        // deactivates the window.
        Button(window.transform, "Back", Add<FadeBackgroundAnimation>(window), "Hide");
        // The open button goes on the canvas rather than in the window, so it stays reachable
        // while the window is hidden.
        Button(canvas, "Open" + name, () => window.SetActive(true));
        return window;
    }

    /// <summary>An input field and the text child that shows what it holds (stars for a password).</summary>
    private static InputField Field(Transform parent, string name, bool password = false)
    {
        var field = Input(parent, name);
        var shown = Text(field.transform, name + "Text");
        // With password set, only the length shows: typing "abc" displays "***", and the field's
        // own text stays "abc".
        field.onValueChanged.AddListener(v => shown.text = password ? new string('*', v.Length) : v);
        return field;
    }

    static partial void AccountWindows(Transform canvas, List<Panel> panels)
    {
        var name = Window(canvas, "ChangeName", "Your name").transform;
        Button(name, "SetName", Add<ChangeNameWindow>(name.gameObject, "_inputField", Field(name, "Name")), "SetName");

        var reg = Window(canvas, "Register", "Link an account").transform;
        var register = Add<RegisterWindow>(reg.gameObject, "_username", Field(reg, "Username"), "_email", Field(reg, "Email"),
            "_password", Field(reg, "Password", true), "_passwordConfirm", Field(reg, "PasswordConfirm", true));
        // The button is made after RegisterWindow exists because it both targets register and is
        // stored in register's _registerButton.
        Set(register, "_registerButton", Button(reg, "Register", register, "EmailLogin"));
        Set(register, "_facebookButton", Button(reg, "Facebook", register, "FacebookLogin"));
        // Their windows call the PlayFab service: the buttons need a login.
        foreach (var open in new[] { "OpenChangeName", "OpenRegister" })
            Add<PlayfabInteractable>(canvas.Find(open).gameObject);

        var shop = Window(canvas, "Donate", "Coins").transform;
        // The two pack buttons and RemoveAD call IAPController.Buy directly, with their product
        // ids.
        Add<DonateWindow>(shop.gameObject, "_videoReward", Tmp(shop, "VideoReward"), "_instagramReward", Tmp(shop, "InstagramReward"),
            "_vkReward", Tmp(shop, "VKReward"), "_videoButton", Button(shop, "Video"), "_instagramButton", Button(shop, "Instagram"),
            "_vkButton", Button(shop, "VK"), "_removeADButton", Button(shop, "RemoveAD", () => IAPController.Buy(IAPController.REMOVE_AD)),
            "_inappButtons", new[] { Button(shop, "SmallPack", () => IAPController.Buy("coins_small")), Button(shop, "BigPack", () => IAPController.Buy("coins_big")) });

        var thanks = Go("ThankYou", canvas);
        var popup = Go("ThankYouPopUp", thanks.transform, false);
        Text(popup.transform, "ThankYouText", "Thank you for your purchase!");
        Button(popup.transform, "OK", () => popup.SetActive(false));
        // The popup's OK button only deactivates the popup; ThankYou itself stays as it is.
        Add<ThankYouPopUp>(thanks, "_popup", popup, "_coinsShop", Add<PopUpAnimation>(shop.gameObject));
    }
}
