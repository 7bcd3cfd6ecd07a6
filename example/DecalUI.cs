using System.Collections.Generic;
using Es.InkPainter;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>The Tuning scene's decal panels: the decal list, the decal editor and sticker decals; Q takes a screenshot.</summary>
public static partial class Scenes
{
    static partial void DecalPanels(Transform canvas, GameObject camera, List<Panel> panels)
    {
        Add<ScreenshotGameCamera>(camera);
        var decals = Panel(canvas, "Decals", panels).transform;
        var editor = Panel(canvas, "DecalEditor", panels).transform;
        var ink = Add<InkCanvasMaterial>(editor.gameObject, "_revertButton", Button(editor, "Undo"));
        var decalPanel = Add<DecalPanel>(decals.gameObject, "_content", Go("DecalList", decals).transform,
            "_decalButtonPrefab", Assets.DecalButton, "_inkCanvas", ink);
        Set(decalPanel, "_buyButton", BuyButton(decals, decalPanel, "BuyClick"));
        Button(decals, "Import", decalPanel, "Import");
        Button(decals, "Back", decalPanel, "Back");

        var orbit = camera.GetComponent<GarageOrbitCamera>();
        var move = Toggle(editor, "CameraMove");
        move.isOn = true; // DecalCamera.Awake turns it off: camera fixed, tools shown
        var tools = Go("Tools", editor).transform;
        var picker = Add<CUIColorPicker>(Go("BrushColorPicker", tools));
        var brushImage = Add<RawImage>(Go("BrushPreview", tools));
        brushImage.material = Material("BrushPreview", Color.white);
        var decalCamera = Add<DecalCamera>(editor.gameObject, "_mainCamera", camera.GetComponent<Camera>(), "_garageOrbitCamera", orbit,
            "CentralPoint", orbit.CentralPoint, "_cameraMoveToggle", move, "_toolsPanel", tools.gameObject,
            "_brushColorToggle", Toggle(tools, "BrushColor"), "_eraseToggle", Toggle(tools, "Erase"),
            "_colorButton", Button(tools, "Color", () => picker.gameObject.SetActive(!picker.gameObject.activeSelf)),
            "_maxOffsetX", 1f, "_minOffsetX", -1f, "_maxOffsetY", 1f, "_minOffsetY", -1f, "_offsetSpeed", 1f,
            "brush", Brush(Texture(16, 16, Color.white)), "_colorPicker", picker,
            "_scaleSlider", Slider(tools, "Scale", 0.01f, 0.2f), "_rotationSlider", Slider(tools, "Rotation", -180, 180),
            "_scaleValue", Text(tools, "ScaleValue"), "_rotationValue", Text(tools, "RotationValue"),
            "_brushImage", brushImage, "_colorImage", Add<Image>(Go("BrushColorImage", tools)));
        Button(editor, "Save", decalCamera, "SaveClick");
        Button(editor, "Back", decalCamera, "BackClick");
        Button(tools, "LoadBrush", decalCamera, "LoadBrush");

        var stickers = Panel(canvas, "Stickers", panels);
        var preview = Add<RawImage>(Go("StickerPreview", stickers.transform));
        var creator = Add<DecalCreator>(stickers, "_testTexture2D", Sticker(0), "previewImage", preview,
            "brush", Brush(null), "_inkCanvas", Add<InkCanvasMaterial>(Go("StickerCanvas", stickers.transform)));
        var stickerBuy = Button(stickers.transform, "Buy");
        var creatorPanel = Add<DecalCreatorPanel>(stickers, "_decalCreator", creator, "_buyButtonText", Text(stickerBuy.transform, "BuyText", "Buy <price>"),
            "_colorPicker", Add<CUIColorPicker>(Go("StickerColorPicker", stickers.transform)), "_buyButton", stickerBuy);
        stickerBuy.onClick.AddPersistentListener(creatorPanel, "BuyDecal");
        for (int i = 0; i < 2; i++)
            Button(stickers.transform, "Sticker" + i, creatorPanel, "SetTexture",
                Add<Image>(Go("StickerImage" + i, stickers.transform), "m_Sprite", UnityEngine.Sprite.Create(Sticker(i * 4), new Rect(0, 0, 8, 4), Vector2.zero)));
        Button(stickers.transform, "RotateLeft", creator, "RotateLeft");
        Button(stickers.transform, "RotateRight", creator, "RotateRight");
        Button(stickers.transform, "SetColor", creatorPanel, "SetColor");
        Button(stickers.transform, "Refresh", creatorPanel, "RefreshClick");
        Button(stickers.transform, "DeleteAll", creatorPanel, "DeleteAll");
        Button(stickers.transform, "Back", creatorPanel, "BackClick");
    }

    private static Brush Brush(Texture texture) => new Brush { BrushTexture = texture };

    /// <summary>An 8x4 sticker: one half (from column left) white, the other clear, so images, turns and colours show.</summary>
    private static Texture2D Sticker(int left)
    {
        var texture = Texture(8, 4, Color.clear);
        for (int x = left; x < left + 4; x++)
            for (int y = 0; y < 4; y++)
                texture.SetPixel(x, y, Color.white);
        return texture;
    }
}
