/*
 * Builds the Tuning scene's five panels in code: each panel is made under the canvas and handed
 * the shared panels list, gets its controller component with serialized fields given by name and
 * value, and gets Save, Back or Buy buttons aimed at that controller's methods. Order matters
 * wherever one object refers to another, so the part type buttons exist before the ColorPicker
 * takes their parent, and each controller exists before the buttons that call it. At the end every
 * Open button on the canvas gets a ButtonSound, and a turning platform is placed at the garage
 * camera's central point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>The Tuning scene's tuning panels: paint, wheels, suspension, number plate and camera settings.</summary>
public static partial class Scenes
{
    static partial void TuningPanels(Transform canvas, GameObject camera, List<Panel> panels)
    {
        var paint = Panel(canvas, "Paint", panels).transform;
        var types = Go("Types", paint).transform;
        // One button per PartType name is placed under Types, and that same parent is passed to
        // the picker as typeButtonsParrent.
        foreach (var type in Enum.GetNames<PartType>())
            Button(types, type);
        var picker = Add<ColorPicker>(paint.gameObject, "_colorPicker", Add<CUIColorPicker>(Go("ColorPicker", paint)),
            "_materialButtonPrefab", Assets.MaterialButton, "_materialButtonsParrent", Go("Materials", paint).transform, "typeButtonsParrent", types);
        // The Save button can only be made after the picker, since it calls the picker's
        // PaintClick; it is then stored back in the picker's _saveButton.
        Set(picker, "_saveButton", Button(paint, "Save", picker, "PaintClick"));
        Button(paint, "Back", picker, "Back");

        var wheels = Panel(canvas, "Wheels", panels).transform;
        var wheelPanel = Add<WheelPanel>(wheels.gameObject, "buttonsParrent", Go("WheelList", wheels).transform, "wheelButtonPrefab", Assets.WheelButton);
        Set(wheelPanel, "buyButton", BuyButton(wheels, wheelPanel, "BuyClick"));
        Button(wheels, "Back", wheelPanel, "BackButton");

        var suspension = Panel(canvas, "Suspension", panels).transform;
        var suspensionPanel = Add<SuspensionPanel>(suspension.gameObject);
        // Ranges per AxleParameter: camber, height, spring force, damper, offset.
        var ranges = new[] { (-10f, 10f), (0.05f, 0.4f), (10000f, 80000f), (500f, 8000f), (-0.2f, 0.2f) };
        // Every axle gets a slider for every parameter, named by joining the two enum names, so
        // Axle.Front with AxleParameter.Camber gives "FrontCamber" with the range -10 to 10.
        foreach (var axle in Enum.GetValues<Axle>())
            foreach (var param in Enum.GetValues<AxleParameter>())
                Add<SuspensionSlider>(Slider(suspension, axle + "" + param, ranges[(int)param].Item1, ranges[(int)param].Item2).gameObject,
                    "_axle", axle, "_axleParam", param);
        Button(suspension, "Save", suspensionPanel, "SaveClick");
        Button(suspension, "Back", suspensionPanel, "Back");

        var numberplate = Panel(canvas, "Numberplate", panels).transform;
        // The camera passed in must carry a GarageOrbitCamera, since both this line and the
        // platform below use it.
        var placeCamera = Add<NumberPlaceCamera>(Go("PlateCamera", numberplate), "_garageOrbitCamera", camera.GetComponent<GarageOrbitCamera>());
        Set(placeCamera, "_completePlaceButton", Button(numberplate, "Complete", placeCamera, "CompleteEdit").gameObject);
        var platePanel = Add<NumberplatePanel>(numberplate.gameObject, "_number", Input(numberplate, "PlateNumber"),
            "_region", Input(numberplate, "PlateRegion"), "_colorPicker", Add<CUIColorPicker>(Go("PlateColor", numberplate)));
        Button(numberplate, "Save", platePanel, "Save");
        Button(numberplate, "Back", platePanel, "Back");

        var settings = Panel(canvas, "CameraSettings", panels).transform;
        var sliders = Go("TPSSliders", settings).transform;
        var mode = Dropdown(settings, "CameraMode");
        // The options follow the declared order of RCC_Camera.CameraMode's names.
        mode.AddOptions(Enum.GetNames<RCC_Camera.CameraMode>().ToList());
        Add<CameraSettings>(settings.gameObject, "_slidersFPS", sliders.gameObject, "_distanceSlider", Slider(sliders, "Distance", 1f, 5f),
            "_heightSlider", Slider(sliders, "Height", 0.5f, 3f), "_modeDropdown", mode);
        PanelBack(settings);

        // Transform.Find looks for a child named "OpenPaint" and so on under the canvas; if one is
        // missing it returns null, and the .gameObject call throws.
        foreach (var name in new[] { "Paint", "Wheels", "Suspension", "Numberplate", "CameraSettings" })
            Add<ButtonSound>(canvas.Find("Open" + name).gameObject);
        // The turntable under the garage's car.
        Add<SmoothRotate>(Go("Platform", camera.GetComponent<GarageOrbitCamera>().CentralPoint));
    }
}
