using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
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
        foreach (var type in Enum.GetNames<PartType>())
            Button(types, type);
        var picker = Add<ColorPicker>(paint.gameObject, "_colorPicker", Add<CUIColorPicker>(Go("ColorPicker", paint)),
            "_materialButtonPrefab", Assets.MaterialButton, "_materialButtonsParrent", Go("Materials", paint).transform, "typeButtonsParrent", types);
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
        foreach (var axle in Enum.GetValues<Axle>())
            foreach (var param in Enum.GetValues<AxleParameter>())
                Add<SuspensionSlider>(Slider(suspension, axle + "" + param, ranges[(int)param].Item1, ranges[(int)param].Item2).gameObject,
                    "_axle", axle, "_axleParam", param);
        Button(suspension, "Save", suspensionPanel, "SaveClick");
        Button(suspension, "Back", suspensionPanel, "Back");

        var numberplate = Panel(canvas, "Numberplate", panels).transform;
        var placeCamera = Add<NumberPlaceCamera>(Go("PlateCamera", numberplate), "_garageOrbitCamera", camera.GetComponent<GarageOrbitCamera>());
        Set(placeCamera, "_completePlaceButton", Button(numberplate, "Complete", placeCamera, "CompleteEdit").gameObject);
        var plateGo = Go("Plate", numberplate);
        var plate = Add<NumberplateObject>(plateGo, "_text", Add<TextMeshPro>(Go("Number", plateGo.transform)),
            "_region", Add<TextMeshPro>(Go("Region", plateGo.transform)), "_renderer", Add<MeshRenderer>(plateGo));
        plate.SetMaterials(new[] { Material("Plate", Color.white) });
        var number = Input(numberplate, "PlateNumber");
        var region = Input(numberplate, "PlateRegion");
        number.onValueChanged.AddListener(_ => plate.SetNumber(number.text, region.text));
        region.onValueChanged.AddListener(_ => plate.SetNumber(number.text, region.text));
        Add<CUIColorPicker>(Go("PlateColor", numberplate)).SetOnValueChangeCallback(plate.SetTextColor);
        PanelBack(numberplate);

        var settings = Panel(canvas, "CameraSettings", panels).transform;
        var sliders = Go("TPSSliders", settings).transform;
        var mode = Dropdown(settings, "CameraMode");
        mode.AddOptions(Enum.GetNames<RCC_Camera.CameraMode>().ToList());
        Add<CameraSettings>(settings.gameObject, "_slidersFPS", sliders.gameObject, "_distanceSlider", Slider(sliders, "Distance", 1f, 5f),
            "_heightSlider", Slider(sliders, "Height", 0.5f, 3f), "_modeDropdown", mode);
        PanelBack(settings);

        foreach (var name in new[] { "Paint", "Wheels", "Suspension", "Numberplate", "CameraSettings" })
            Add<ButtonSound>(canvas.Find("Open" + name).gameObject);
        // The turntable under the garage's car.
        Add<SmoothRotate>(Go("Platform", camera.GetComponent<GarageOrbitCamera>().CentralPoint));
    }
}
