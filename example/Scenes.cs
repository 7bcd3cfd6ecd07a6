using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The scenes as the editor would hold them: the objects each scene's scripts look up, with their
/// serialized fields set. Buttons carry plain names.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Loading", Loading);
        Engine.RegisterScene("Shop", Shop);
        Engine.RegisterScene("Garage", Garage);
        Engine.RegisterScene("Tuning", Tuning);
        foreach (var map in Assets.MapNames)
            Engine.RegisterScene(map, () => Map(map));
    }

    private static GameObject Camera()
    {
        var camera = Go("Main Camera");
        camera.tag = "MainCamera";
        Add<UnityEngine.Camera>(camera);
        return camera;
    }

    /// <summary>The first scene; its canvas stays for the whole game (LoaderUI keeps it).</summary>
    private static void Loading()
    {
        Camera();
        var ui = Go("GeneralUI");
        var popUp = Go("PopUp", ui.transform);
        var window = Go("PopUpWindow", popUp.transform, false);
        Add<PopUpController>(popUp, "_window", window, "_title", Text(window.transform, "PopUpTitle"), "_text", Text(window.transform, "PopUpText"),
            "_confirm", Button(window.transform, "Confirm"), "_cancel", Button(window.transform, "Cancel"));
        var info = Go("Info", ui.transform, false);
        Add<LoaderUI>(ui, "_fade", Go("Fade", ui.transform, false), "_info", info, "_infoText", Text(info.transform, "InfoText"));
        // Before the consent panel: CarCore.Initialize hooks the tracker to GDPRResult before a kept answer is raised.
        Add<LoadingScreen>(Go("LoadingScreen"));
        var consent = Go("Consent", ui.transform);
        var consentPanel = Go("ConsentPanel", consent.transform, false);
        Text(consentPanel.transform, "ConsentText", "Allow personalised ads?");
        var gdpr = Add<GDPRPanelController>(consent, "_panel", consentPanel);
        Button(consentPanel.transform, "Accept", gdpr, "Accept");
        Button(consentPanel.transform, "Decline", gdpr, "Decline");
        var system = Go("System", ui.transform);
        Add<MusicController>(system, "_click", Add<AudioSource>(system));
        Add<AdController>(system);
        Add<InternetConnection>(system);
        Add<FacebookController>(system);
        Add<CarCore>(system);
    }

    private static void Coins(Transform parent)
    {
        var coins = Go("CoinsIndicator", parent);
        var notEnough = Go("NotEnough", coins.transform, false);
        Text(notEnough.transform, "NotEnoughText", "Not enough coins");
        Button(notEnough.transform, "Close", () => notEnough.SetActive(false));
        Add<CoinsIndicator>(coins, "_coinsCount", Text(coins.transform, "Coins"), "_addText", Text(coins.transform, "CoinsAdd"),
            "_noEnoughtPanel", notEnough, "_animationController", Add<Animation>(coins), "_addAnimationName", "CoinsAdd");
    }

    private static void Locations(Transform parent)
    {
        var general = Go("GeneralCanvas", parent);
        var locations = Go("Locations", general.transform);
        var buttons = new[] { "Garage", "Tuning", "Shop" }.Select(scene => Button(locations.transform, scene, () => LoaderUI.instance.LoadScene(scene))).ToArray();
        Add<GeneralCanvas>(general, "_locationButtons", locations, "_locationButtonsList", buttons);
    }

    private static void Shop()
    {
        Camera();
        Add<CarSpawner>(Go("CarSpawn"));
        var canvas = Go("ShopCanvas");
        Locations(canvas.transform);
        Coins(canvas.transform);
        var shop = Go("CarShop", canvas.transform);
        var carShop = Add<CarShop>(shop, "_nextCar", Button(shop.transform, "Next"), "_previousCar", Button(shop.transform, "Previous"),
            "_lock", Go("Lock", shop.transform), "_costText", Text(shop.transform, "Cost"), "_nameText", Text(shop.transform, "CarName"));
        Set(carShop, "_buyButton", Button(shop.transform, "Buy", carShop, "BuyClick"));
    }

    /// <summary>The garage and the tuning scene share the spawned current car, its camera and the menu.</summary>
    private static Transform CarScene(string canvasName, out GameObject camera)
    {
        camera = Camera();
        var spawn = Go("CarSpawn");
        Add<CarSpawner>(spawn);
        Add<GarageOrbitCamera>(camera, "CentralPoint", spawn.transform);
        Add<GarageController>(Go("GarageController"));
        var canvas = Go(canvasName);
        Locations(canvas.transform);
        Coins(canvas.transform);
        return canvas.transform;
    }

    private static void Garage()
    {
        var canvas = CarScene("GarageCanvas", out _);
        var list = Go("CarGarage", canvas);
        Add<CarGarage>(list, "_carListParrent", Go("CarList", list.transform).transform, "_carListElementPrefab", Assets.CarIcon);
        var panels = new List<Panel>();
        AccountWindows(canvas, panels);
        PlayPanels(canvas, panels);
        OnlinePanels(canvas, panels);
        Add<PanelViewQueue>(canvas.gameObject, "_panels", panels.ToArray());
    }

    /// <summary>Where the car is tuned: the car is not merged here (CarController.Load), so its parts can be painted.</summary>
    private static void Tuning()
    {
        var canvas = CarScene("TuningCanvas", out var camera);
        var panels = new List<Panel>();
        TuningPanels(canvas, camera, panels);
        DecalPanels(canvas, camera, panels);
        Add<PanelViewQueue>(canvas.gameObject, "_panels", panels.ToArray());
    }

    /// <summary>A panel the garage's PanelViewQueue opens by name, and the menu button that opens it.</summary>
    public static GameObject Panel(Transform canvas, string name, List<Panel> panels)
    {
        var panel = Go(name, canvas, false);
        panels.Add(Add<Panel>(panel));
        Button(canvas, "Open" + name, () => Singleton<PanelViewQueue>.instance.Show(name));
        return panel;
    }

    /// <summary>A panel's Back button that closes it.</summary>
    public static Button PanelBack(Transform panel) => Button(panel, "Back", () => Singleton<PanelViewQueue>.instance.Hide());

    /// <summary>A Buy button showing Buy, Install or Remove as BuyButton sets it; clicking it runs the panel's method.</summary>
    public static BuyButton BuyButton(Transform panel, Object target, string method)
    {
        var buy = Add<Button>(Go("Buy", panel));
        buy.onClick.AddPersistentListener(target, method);
        foreach (var state in new[] { "Buy", "Install", "Remove" })
            Text(buy.transform, state, state);
        return Add<BuyButton>(buy.gameObject, "_buyObject", buy.transform.Find("Buy").gameObject,
            "_installObject", buy.transform.Find("Install").gameObject, "_removeObject", buy.transform.Find("Remove").gameObject);
    }

    static partial void TuningPanels(Transform canvas, GameObject camera, List<Panel> panels);

    static partial void DecalPanels(Transform canvas, GameObject camera, List<Panel> panels);

    static partial void AccountWindows(Transform canvas, List<Panel> panels);

    static partial void PlayPanels(Transform canvas, List<Panel> panels);

    static partial void OnlinePanels(Transform canvas, List<Panel> panels);

    static partial void MapScene(string map);

    private static void Map(string map) => MapScene(map);
}
