/*
 * Drives the Tuning panels for paint, wheels, suspension, numberplate and camera settings by
 * clicking and setting UI values. It checks the preview on the car, the price in the pop-up, the
 * coins charged and what survives a restart. Several tests call Broke to leave 500 coins, then
 * check that an unpaid save changes neither the car's save bytes nor its setup. The later tests
 * cover side behaviour: the orbit camera lock, camera preferences, the online nickname label, the
 * menu click sound, the turning platform and the projection that exists only in Tuning.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TuningTests
{
    static T F<T>(string name = null) where T : Component => Fresh.Find<T>(name);
    /// <summary>
    /// Returns "" when the pop-up is hidden, so an empty result means no purchase prompt appeared.
    /// </summary>
    static string PopUp => Fresh.Shown("PopUpWindow") ? F<Text>("PopUpText").text : "";
    static WheelController Wheels => GarageController.CurrentCar.GetController<WheelController>();
    static Color Paint(PartType type) => GarageController.CurrentCar.GetController<ColorController>().GetColor(type, 0);
    static RCC_WheelCollider FrontLeft => GarageController.CurrentCar.GetCarController().FrontLeftWheelCollider;

    /// <summary>
    /// A plain restart lands in the Garage, so this reopens Tuning and waits for it before the
    /// asserts.
    /// </summary>
    static void Restart()
    {
        Fresh.Restart();
        Fresh.Click("Tuning");
        Engine.Wait(1);
    }

    /// <summary>
    /// Picks the row for a wheel and the button named "Size" plus the size. First throws if that
    /// size has no button.
    /// </summary>
    static void Size(int wheel, int size) =>
        F<WheelPanel>()._wheelObjectsList[wheel].GetComponentsInChildren<Button>().First(b => b.name == "Size" + size).Click();

    /// <summary>
    /// Leaves exactly 500 coins whatever the balance, below every price these tests use.
    /// </summary>
    static void Broke() => CoinsController.SubtractCoins(CoinsController.Coins - 500);

    [Fact]
    public void PaintPreviewsThePickedColourChargesAndSavesTheCar()
    {
        Play.TuningWithFirstCar();
        Fresh.Click("OpenPaint");
        Assert.Equal(new[] { "Chassis", "Wheel", "Spoiler" }, F<Transform>("Types").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.Equal(2, F<Transform>("Materials").childCount);
        Fresh.Set("ColorPicker", "#00FF00");
        Assert.Equal(Color.green, Paint(PartType.Chassis));
        Fresh.Click("Save");
        // The chassis paint costs $2,000. Confirming takes 10,000 to 8,000, updates the colour
        // swatch and rewrites the car's icon file.
        Assert.Contains("$2,000", PopUp);
        Fresh.Click("Confirm");
        Assert.Equal(8000, CoinsController.Coins);
        Assert.Equal(Color.green, F<ColorPattern>().color);
        Assert.True(File.Exists(GarageController.GetIconPath(GarageController.CurrentObj.ID)));
        Restart();
        Assert.Equal(Color.green, Paint(PartType.Chassis));
    }

    [Fact]
    public void PaintChargesDoubleForChassisAndWheelsNothingForAnUnchangedColourAndSavesNothingUnpaid()
    {
        Play.TuningWithFirstCar();
        Fresh.Click("OpenPaint");
        Fresh.Set("ColorPicker", "#FF0000");
        Fresh.Click("Save");
        // Saving the colour the part already has brings up no price prompt.
        Assert.Equal("", PopUp);
        Fresh.Click("Spoiler");
        Assert.Equal(1, F<Transform>("Materials").childCount);
        Fresh.Set("ColorPicker", "#00FF00");
        Fresh.Click("Save");
        // The spoiler costs $1,000, half of the $2,000 for chassis or wheels. Cancel followed by
        // switching part reverts the spoiler preview to black.
        Assert.Contains("$1,000", PopUp);
        Fresh.Click("Cancel");
        Fresh.Click("Wheel");
        Assert.Equal(Color.black, Paint(PartType.Spoiler));
        Fresh.Set("ColorPicker", "#0000FF");
        Fresh.Click("Save");
        Assert.Contains("$2,000", PopUp);
        Fresh.Click("Confirm");
        // Only the confirmed $2,000 wheel paint is charged: 10,000 to 8,000.
        Assert.Equal(8000, CoinsController.Coins);

        Broke();
        var save = GarageController.CurrentObj.Save;
        Fresh.Click("Chassis");
        Fresh.Set("ColorPicker", "#00FF00");
        Fresh.Click("Save");
        Fresh.Click("Confirm");
        Assert.Equal(500, CoinsController.Coins);
        Assert.True(Fresh.Shown("NotEnough"));
        // With 500 coins, Confirm shows NotEnough and takes nothing. The save array is the same
        // instance, so nothing was written, and Back reverts the preview to red.
        Assert.Same(save, GarageController.CurrentObj.Save);
        Fresh.Click("Back");
        Assert.Equal(Color.red, Paint(PartType.Chassis));
        Assert.False(Fresh.Shown("Paint"));
        Restart();
        Assert.Equal(Color.blue, Paint(PartType.Wheel));
    }

    [Fact]
    public void WheelsPreviewBuyAndSaveTheChosenSize()
    {
        Play.TuningWithFirstCar();
        Fresh.Click("OpenWheels");
        Assert.Equal(3, F<WheelPanel>()._wheelObjectsList.Count);
        Size(2, 1);
        Assert.StartsWith("Wheel_Rally", FrontLeft.installedWheel.name);
        // Size 1 of the third wheel is previewed at once, with the Rally model and a radius of
        // about 0.33. Because it is not owned, Buy is offered and Install is not.
        Assert.Equal(0.33f, FrontLeft.radius, 3);
        Assert.True(Fresh.Shown("Buy") && !Fresh.Shown("Install"));
        Fresh.Click("Buy");
        Assert.Contains("$1,000", PopUp);
        Fresh.Click("Confirm");
        // $1,000 is charged. The size labels then turn green for the bought size, yellow for the
        // first wheel's first size and white for an unbought one.
        Assert.Equal(9000, CoinsController.Coins);
        var sizes = F<WheelPanel>()._wheelObjectsList.Select(w => w.GetComponentsInChildren<Text>().Select(t => t.color).ToArray()).ToArray();
        Assert.Equal(Color.green, sizes[2][1]);
        Assert.Equal(Color.yellow, sizes[0][0]);
        Assert.Equal(Color.white, sizes[1][0]);
        Restart();
        Assert.Equal(new Wheel(2, 1), Wheels.CurrentWheel);
        Assert.StartsWith("Wheel_Rally", FrontLeft.installedWheel.name);
    }

    [Fact]
    public void AnOwnedWheelInstallsFreeKeepsItsPaintBackLeavesNothingToBuyAndUnpaidBuysNothing()
    {
        Play.TuningWithFirstCar();
        Fresh.Click("OpenWheels");
        Size(2, 1);
        Fresh.Click("Buy");
        Fresh.Click("Confirm");
        Size(0, 0);
        // An owned size shows Install. The same button installs it for free, with no prompt and no
        // charge.
        Assert.True(Fresh.Shown("Install"));
        Fresh.Click("Buy");
        Assert.Equal("", PopUp);
        Assert.Equal(new Wheel(0, 0), Wheels.CurrentWheel);
        Assert.Equal(9000, CoinsController.Coins);

        Size(1, 2);
        Fresh.Click("Back");
        // Back drops the previewed size and returns to the active stock wheel.
        Assert.Equal(new Wheel(0, 0), Wheels.ActiveWheel);
        Assert.StartsWith("Wheel_Stock", FrontLeft.installedWheel.name);
        Fresh.Click("OpenWheels");
        // Reopening the panel with the active wheel shown leaves nothing to buy.
        Assert.False(Fresh.Shown("Buy"));
        Fresh.Click("Back");
        Fresh.Click("OpenPaint");
        Fresh.Click("Wheel");
        Fresh.Set("ColorPicker", "#0000FF");
        Fresh.Click("Save");
        Fresh.Click("Confirm");
        Fresh.Click("Back");

        Broke();
        Fresh.Click("OpenWheels");
        Size(1, 2);
        Fresh.Click("Buy");
        Fresh.Click("Confirm");
        // When unpaid, the purchase is not recorded and the current wheel stays stock. After the
        // restart the blue wheel paint still holds, so wheel changes keep the paint.
        Assert.False(Wheels.Purchased(new Wheel(1, 2)));
        Assert.Equal(new Wheel(0, 0), Wheels.CurrentWheel);
        Restart();
        Assert.Equal(Color.blue, Paint(PartType.Wheel));
    }

    [Fact]
    public void SuspensionSlidersSetTheAxleAndSavingChargesAndKeepsIt()
    {
        Play.TuningWithFirstCar();
        Fresh.Click("OpenSuspension");
        Assert.Equal(0.2f, F<Slider>("FrontHeight").value, 3);
        Assert.Equal(35000f, F<Slider>("RearForce").value);
        Fresh.Set("FrontHeight", "0.3");
        var car = GarageController.CurrentCar.GetCarController();
        // The front-height slider moves only the front axle: front right goes to 0.3 while the
        // rear stays at 0.2.
        Assert.Equal(0.3f, car.FrontRightWheelCollider.suspensionDistance, 3);
        Assert.Equal(0.2f, car.RearLeftWheelCollider.suspensionDistance, 3);
        Fresh.Click("Save");
        Assert.Contains("$1,000", PopUp);
        Fresh.Click("Confirm");
        // Saving costs $1,000 (10,000 to 9,000) and closes the panel.
        Assert.Equal(9000, CoinsController.Coins);
        Assert.False(Fresh.Shown("Suspension"));
        Restart();
        Assert.Equal(0.3f, FrontLeft.suspensionDistance, 3);
    }

    [Fact]
    public void SuspensionBackReloadsTheSavedSetupUnpaidSavesNothingAndTheSlotRoundTrips()
    {
        Play.TuningWithFirstCar();
        Broke();
        Fresh.Click("OpenSuspension");
        Fresh.Set("RearDamp", "4000");
        Fresh.Click("Save");
        Fresh.Click("Confirm");
        Assert.True(Fresh.Shown("Suspension"));
        Fresh.Click("Back");
        // After the unpaid save the panel stays open. Back reloads the stored setup, so the rear
        // damper is back at 2500 rather than the 4000 that was previewed.
        Assert.Equal(2500f, GarageController.CurrentCar.GetCarController().RearRightWheelCollider.damper);
        Assert.False(Fresh.Shown("Suspension"));

        var suspension = GarageController.CurrentCar.GetController<SuspensionController>();
        suspension.SetParam(Axle.Front, AxleParameter.Camber, -3);
        suspension.SetParam(Axle.Rear, AxleParameter.Offset, 0.1f);
        var slot = suspension.GetConfig();
        suspension.SetParam(Axle.Front, AxleParameter.Camber, 0);
        suspension.SetParam(Axle.Rear, AxleParameter.Offset, 0);
        // The config slot round-trips camber and offset. Force, which was never touched, keeps its
        // 35000 default.
        suspension.SetConfig(Globals.SAVE_VERSION, slot);
        Assert.Equal(-3f, suspension.GetParam(Axle.Front, AxleParameter.Camber));
        Assert.Equal(0.1f, suspension.GetParam(Axle.Rear, AxleParameter.Offset));
        Assert.Equal(35000f, suspension.GetParam(Axle.Rear, AxleParameter.Force));
    }

    [Fact]
    public void NumberplateShowsOnTheCarLocksTheGarageCameraAndSaveKeepsIt()
    {
        Play.TuningWithFirstCar();
        var camera = F<GarageOrbitCamera>();
        void Swipe() { Input.SetTouches(new Touch { deltaPosition = new Vector2(100, 0) }); Engine.Step(); }
        string Plate() => F<TextMeshPro>("Number(TMP)").text + " " + F<TextMeshPro>("Region(TMP)").text;
        Fresh.Click("OpenNumberplate");
        Swipe();
        // While the numberplate panel is open, a 100-pixel swipe leaves the orbit at 90. After
        // Back, the same swipe moves it to 92.
        Assert.Equal(90f, camera._orbitX);
        Fresh.Set("PlateNumber", "A123");
        Fresh.Set("PlateRegion", "77");
        Fresh.Set("PlateColor", "#FF000080");
        // The car carries two plates, and both show the entered number and region.
        Assert.Equal(2, GarageController.CurrentCar.GetComponentsInChildren<NumberplateObject>().Length);
        Assert.Equal("A123 77", Plate());
        // The picked colour has half alpha, but the text colour read back is opaque red.
        Assert.Equal(Color.red, F<NumberplateObject>().GetTextColor());
        Fresh.Click("Save");
        Fresh.Set("PlateNumber", "B456");
        Fresh.Click("Back");
        // Back restores the saved plate, so the later edit to B456 is dropped.
        Assert.Equal("A123 77", Plate());
        Swipe();
        Assert.Equal(92f, camera._orbitX, 3);
        Fresh.Restart();
        Assert.Equal("A123 77", Plate());
        Fresh.Click("Tuning");
        Engine.Wait(1);
        Fresh.Click("OpenNumberplate");
        // The reopened panel is filled from the saved plate, not from defaults.
        Assert.Equal(("A123", Color.red), (F<InputField>("PlateNumber").text, F<CUIColorPicker>("PlateColor").Color));
    }

    [Fact]
    public void CameraSettingsStoreTheirValuesAndFpsHidesTheSliders()
    {
        Play.TuningWithFirstCar();
        Fresh.Click("OpenCameraSettings");
        Assert.Equal(2.21f, F<Slider>("Distance").value);
        var changes = new List<string>();
        CameraSettings.OnParamValueChange += (name, value) => changes.Add(name + value);
        Fresh.Set("Distance", "3");
        Fresh.Set("CameraMode", "FPS");
        // Each change raises OnParamValueChange with the preference name and its value, so FPS
        // comes through as 1.
        Assert.Equal(new[] { "CameraDistance3", "CameraMode1" }, changes);
        Assert.Equal(3f, PlayerPrefs.GetFloat("CameraDistance"));
        Assert.Equal(RCC_Camera.CameraMode.FPS, CameraSettings.CameraMode);
        // FPS hides the distance and height sliders, reopening the panel keeps them hidden, and
        // switching to TPS shows them again.
        Assert.False(Fresh.Shown("Distance") || Fresh.Shown("Height"));
        Fresh.Click("Back");
        Fresh.Click("OpenCameraSettings");
        Assert.False(Fresh.Shown("Distance"));
        Fresh.Set("CameraMode", "TPS");
        Assert.True(Fresh.Shown("Distance"));
    }

    [Fact]
    public void NicknameShowsOnlyOnlineFollowsTheSettingAndFacesTheCamera()
    {
        var car = Play.TuningWithFirstCar();
        // Offline the nickname label exists but stays inactive.
        Assert.False(car.GetComponentInChildren<CarNickname>(true).gameObject.activeSelf);
        PhotonNetwork.ConnectUsingSettings("1");
        Engine.Step(2);
        PhotonNetwork.CreateRoom("Room", new RoomOptions(), null);
        Engine.Step(2);
        // Needs a connected room and the Online flag before the game scene loads; only then does
        // the label come up active.
        GameModeController.Online = true;
        SceneManager.LoadScene("Airfield");
        Engine.Step(2);
        var label = GarageController.CurrentCar.GetComponentInChildren<CarNickname>(true).transform;
        Assert.True(label.gameObject.activeSelf);
        GameSettings.ShowNickName = false;
        Assert.False(label.gameObject.activeSelf);
        GameSettings.ShowNickName = true;
        Assert.True(label.gameObject.activeSelf);
        Engine.Step(3);
        // The label's forward points almost directly away from the camera, with a dot product
        // below -0.99, which is how a flat label faces the viewer.
        Assert.True(Vector3.Dot(label.forward, (Camera.main.transform.position - label.position).normalized) < -0.99f);
    }

    [Fact]
    public void MenuButtonsPlayTheClickSound()
    {
        Play.TuningWithFirstCar();
        // Reads the private _click source and compares play counts, so exactly one click sound per
        // button press is expected.
        var click = (AudioSource)Build.Get(F<MusicController>(), "_click");
        var played = click.PlayCount;
        Fresh.Click("OpenWheels");
        Assert.Equal(played + 1, click.PlayCount);
    }

    [Fact]
    public void ThePlatformTurnsAndTheCarProjectionGoesInAGameScene()
    {
        var car = Play.TuningWithFirstCar();
        Assert.NotNull(car.GetComponentInChildren<CarProjecton>());
        var platform = F<SmoothRotate>().transform;
        var start = platform.eulerAngles.y;
        Engine.Wait(0.5f);
        // In 0.5 s the platform turns about 0.5 degrees, checked to one decimal place.
        Assert.Equal(0.5f, platform.eulerAngles.y - start, 1);
        SceneManager.LoadScene("Harbour");
        Engine.Step();
        var other = Object.Instantiate(CarInformation.Instance.GetPrefab("Car_Sedan"));
        Engine.Step();
        // A car spawned in a game scene has no projection, not even an inactive one.
        Assert.Null(other.GetComponentInChildren<CarProjecton>(true));
    }
}
