/*
 * Drives the garage's livery and sticker screens through the Fresh host by clicking named buttons,
 * then checks coins, files under Engine.DataPath, the car's current decal and the texture on its
 * second decal material. Each test starts from Play.TuningWithFirstCar with 10000 coins, so a 1000
 * purchase leaves 9000. The helpers read UI state, tap list entries, fake a touch by placing a
 * physics hit before pressing, and hand a PNG to the gallery picker. Most tests end by requiring
 * Engine.Errors to be empty, so any logged error fails them.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Es.InkPainter;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DecalTests
{
    static string T(string name) => Fresh.Find<Text>(name).text;
    static bool On(string name) => Fresh.Find<Transform>(name).gameObject.activeInHierarchy;
    /// <summary>
    /// Goes through the Decals panel by path because the sticker screen has its own Buy button,
    /// which StickerBuy reaches under Stickers.
    /// </summary>
    static bool BuyOn => Fresh.Find<Transform>("Decals").Find("Buy").gameObject.activeInHierarchy;
    static DecalController Car => GarageController.CurrentCar.GetController<DecalController>();
    static Decal Last => DecalLoader.Decals.Last();
    /// <summary>
    /// Reads the private _decalMaterials list and takes the texture at index 1. Tests compare it
    /// with DecalLoader.ClearDecal to mean that no livery is on the car, and read its width or
    /// pixels to see which livery is previewed.
    /// </summary>
    static Texture Shown => ((System.Collections.Generic.List<Material>)Build.Get(Car, "_decalMaterials"))[1].mainTexture;

    // A tap on a decal list button (0 Clear, 1 Create, 2 Flames, then the player's).
    static void Tap(int i) => Fresh.Click("DecalButton(Clone) " + (i + 1));

    // A touch that the host's physics places on the first collider under root.
    static void Touch(string root)
    {
        // The hit has to be placed before the press, because the press and the frame after it are
        // when the touch is handled. The texture coordinate (0.5, 0.5) puts every stroke or
        // sticker at the centre of the decal.
        Physics.PlacedHit = new RaycastHit { collider = Fresh.Find<Transform>(root).GetComponentInChildren<MeshCollider>(), textureCoord = new Vector2(0.5f, 0.5f) };
        Input.PressMouse(Vector3.zero);
        Engine.Step();
    }

    static Button StickerBuy => Fresh.Find<Transform>("Stickers").Find("Buy").GetComponent<Button>();

    /// <summary>
    /// Writes the image as a PNG under the data path and makes it the next file the gallery picker
    /// returns. The path is returned so a test can read or extend the same bytes before Import or
    /// LoadBrush reads them on the following Engine.Step.
    /// </summary>
    static string Gallery(string name, Texture2D image)
    {
        var path = Path.Combine(Engine.DataPath, name);
        File.WriteAllBytes(path, image.EncodeToPNG());
        return NativeGallery.PickedFile = path;
    }

    [Fact]
    public void CreatedDecalIsBoughtForTheCarAndStaysAfterARestart()
    {
        var car = Play.TuningWithFirstCar();
        Fresh.Click("OpenDecals");
        Fresh.Click("CREATE");
        // CREATE writes the new livery's file at once and opens the editor. Leaving with Back and
        // Confirm must not put that livery on the car, so the shown texture is still the clear
        // one.
        Assert.True(On("DecalEditor") && File.Exists(Last.Path));
        Fresh.Click("Back");
        Fresh.Click("Confirm");
        Assert.Same(DecalLoader.ClearDecal, Shown);
        // Tap(3) is the first player livery, here the one just created. A single tap previews it
        // at 512 pixels wide and offers Buy, and its list button is labelled with its number.
        Tap(3);
        Assert.True(BuyOn && Shown.width == 512);
        Assert.Equal("<size=22>1</size>\nLIVERY", Fresh.Find<Transform>("DecalList").GetChild(3).GetComponentInChildren<Text>().text);
        var decal = Last;
        Fresh.Click("Buy");
        Fresh.Click("Confirm");
        // Buying with Confirm takes 1000 of the 10000 coins, makes the livery current and records
        // only this car's ID as its user; Buy is then hidden.
        Assert.Equal(9000, CoinsController.Coins);
        Assert.Equal(decal, Car.CurrentDecal);
        Assert.Equal(new[] { car.GarageObj.ID }, decal.UsingCars);
        Assert.False(BuyOn);
        // After a restart the car still points at the same file and shows it at full size. The
        // loader holds two decals: the default Flames entry and the created one.
        Fresh.Restart();
        Assert.Equal((decal.Path, 512), (Car.CurrentDecal.Path, Shown.width));
        Assert.Equal(2, DecalLoader.Decals.Count);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EditorBrushPaintsThroughTheCanvasWithOneUndoAndBackRestores()
    {
        var car = Play.TuningWithFirstCar();
        Fresh.Click("OpenDecals");
        // Tap(1) is the Create entry; entering the editor freezes the car's rigidbody and shows
        // the tools.
        Tap(1);
        Assert.True(car.GetRigidbody().isKinematic && On("Tools"));
        // The brush is read from DecalCamera's private field so the slider values can be checked
        // where strokes use them.
        var brush = (Brush)Build.Get(Fresh.Find<DecalCamera>(), "brush");
        var preview = Fresh.Find<RawImage>("BrushPreview").material;
        Fresh.Set("Scale", "0.05");
        Fresh.Set("Rotation", "-30");
        Fresh.Set("BrushColorPicker", "#FF000080");
        // The rotation slider's -30 is kept on the brush as 330 while its label still reads -30.
        // The scale stays 0.05 while its label shows 2.50.
        Assert.Equal((0.05f, 330f, "2.50", "-30"), (brush.Scale, brush.RotateAngle, T("ScaleValue"), T("RotationValue")));
        // The preview material gets its own zoom, the same -30 rotation and the picked colour at
        // full alpha. The swatch image keeps the picked alpha of 128.
        Assert.Equal((1.7f, -30f, new Color(1, 0, 0, 1)), (preview.GetFloat("ZoomUV_Zoom_1"), preview.GetFloat("RotationUV_Rotation_1"), preview.GetColor("_FillColor_Color_1")));
        Assert.Equal(new Color32(255, 0, 0, 128), (Color32)Fresh.Find<Image>("BrushColorImage").color);
        var undo = Fresh.Find<Button>("Undo");
        // Undo becomes interactable only after a stroke, and one Undo uses up the single stroke
        // made here.
        Assert.False(undo.interactable);
        Touch("Decals_Meshes");
        Assert.True(undo.interactable);
        Fresh.Click("Undo");
        Assert.False(undo.interactable);
        Fresh.Click("Back");
        Fresh.Click("Confirm");
        // Leaving with Back and Confirm unfreezes the car, destroys the paint meshes and leaves
        // the clear texture on the car.
        Assert.False(On("DecalEditor") || car.GetRigidbody().isKinematic);
        Assert.Null(Fresh.Find<Transform>("Decals_Meshes"));
        Assert.Same(DecalLoader.ClearDecal, Shown);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StickerIsColouredTurnedPlacedAndBoughtOntoTheCarsDecal()
    {
        var car = Play.TuningWithFirstCar();
        // The car's decal save is a file named after its garage ID. Filling it with 512 x 512
        // four-byte pixels, all 255, lets later byte checks show whether buying or clearing
        // rewrote it.
        var file = Path.Combine(Engine.DataPath, car.GarageObj.ID);
        File.WriteAllBytes(file, Enumerable.Repeat((byte)255, 512 * 512 * 4).ToArray());
        Fresh.Click("OpenStickers");
        var buy = StickerBuy;
        // The price is on the button from the start, but Buy stays disabled until a sticker is
        // placed.
        Assert.Equal(("Buy $1000", false), (T("BuyText"), buy.interactable));
        Fresh.Click("Sticker1");
        Fresh.Set("StickerColorPicker", "#0000FF");
        Fresh.Click("SetColor");
        Fresh.Click("RotateLeft");
        // After colouring blue and turning left, the preview is 4 wide and 8 tall, with a clear
        // pixel at (0, 0) and a blue one at (0, 7).
        var sticker = (Texture2D)Fresh.Find<RawImage>("StickerPreview").texture;
        Assert.Equal((4, 8), (sticker.width, sticker.height));
        Assert.Equal((Color.clear, Color.blue), (sticker.GetPixel(0, 0), sticker.GetPixel(0, 7)));
        // Placing the sticker on the copy enables Buy. Buying charges 1000 and disables Buy again,
        // while the save file's bytes are all still 255.
        Touch("DecalsCopy");
        Assert.True(buy.interactable);
        Fresh.Click("Buy");
        Assert.Equal(9000, CoinsController.Coins);
        Assert.False(buy.interactable);
        Assert.True(File.ReadAllBytes(file).All(b => b == 255));
        Touch("DecalsCopy");
        // Refresh after a second placement sets DecalCreator's static edit texture to null and
        // leaves Buy disabled.
        Fresh.Click("Refresh");
        Assert.True((Texture2D)typeof(DecalCreator).GetField("editTexture2D", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) == null);
        Assert.False(buy.interactable);
        // DeleteAll rewrites the save file to zero bytes, and a later placement and Buy leave it
        // all zero.
        Fresh.Click("DeleteAll");
        Assert.True(File.ReadAllBytes(file).All(b => b == 0));
        Touch("DecalsCopy");
        Fresh.Click("Buy");
        Assert.True(File.ReadAllBytes(file).All(b => b == 0));
        // Back closes the sticker screen, unfreezes the car and shows the clear texture.
        Fresh.Click("Back");
        Assert.False(On("Stickers") || car.GetRigidbody().isKinematic);
        Assert.Same(DecalLoader.ClearDecal, Shown);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void QSavesAScreenshotToTheGallery()
    {
        Play.TuningWithFirstCar();
        Input.PressKey(KeyCode.Q);
        Engine.Step();
        // LoadImage resizes the texture to the file's image, so the 2 x 2 size given here does not
        // affect the 1920 x 1080 check.
        var shot = new Texture2D(2, 2);
        shot.LoadImage(File.ReadAllBytes(Path.Combine(Engine.DataPath, "Gallery", "RCD_Tech", "RCD_ScreenShot_1.png")));
        Assert.Equal((1920, 1080), (shot.width, shot.height));
        // Screenshot numbers carry across scenes: one taken in a single run after the garage one
        // gets number 2.
        Fresh.Click("Garage");
        Engine.Wait(1);
        Fresh.Click("OpenSingleRun");
        Fresh.Click("Run");
        Engine.Wait(1);
        Input.PressKey(KeyCode.Q);
        Engine.Step();
        Assert.True(File.Exists(Path.Combine(Engine.DataPath, "Gallery", "RCD_Tech", "RCD_ScreenShot_2.png")));
    }

    [Fact]
    public void UsedDecalIsNotRemovedCopyGetsItsOwnFileAndAMissingFileDropsTheDecal()
    {
        Play.TuningWithFirstCar();
        Fresh.Click("OpenDecals");
        Fresh.Click("CREATE");
        Fresh.Click("Back");
        Fresh.Click("Confirm");
        Tap(3);
        Fresh.Click("Buy");
        Fresh.Click("Confirm");
        var used = Last;
        // A second tap on the selected livery brings up its actions. Remove on a livery that a car
        // uses shows an error, and Cancel keeps the file.
        Tap(3);
        Fresh.Click("Remove");
        Assert.Equal(("ERROR", "A car uses this livery."), (T("PopUpTitle"), T("PopUpText")));
        Fresh.Click("Cancel");
        Assert.True(File.Exists(used.Path));
        // Copy opens the editor on a new file at a different path with the same bytes.
        Fresh.Click("Copy");
        Assert.True(On("DecalEditor"));
        Assert.NotEqual(used.Path, Last.Path);
        Assert.Equal(File.ReadAllBytes(used.Path), File.ReadAllBytes(Last.Path));
        Fresh.Click("Back");
        Fresh.Click("Confirm");
        // Tap(4) is the copy. Choosing CLEAR and buying it leaves the car without a decal and
        // empties the old livery's car list.
        Tap(4);
        Fresh.Click("CLEAR");
        Fresh.Click("Buy");
        Fresh.Click("Confirm");
        Assert.Null(Car.CurrentDecal);
        Assert.Empty(used.UsingCars);
        // A single tap on the old livery does not bring up Remove, so Host.Play reports that no
        // Remove button is active; the second tap does bring it up.
        Tap(3);
        Assert.Equal("no active button Remove", Host.Play("click Remove"));
        Tap(3);
        Fresh.Click("Remove");
        // Removing an unused livery deletes its file and entry, leaving four list buttons: Clear,
        // Create, Flames and the copy.
        Assert.False(File.Exists(used.Path) || DecalLoader.Decals.Contains(used));
        Assert.Equal(4, Fresh.Find<Transform>("DecalList").childCount);
        // Once the copy's file is deleted by hand, the next tap drops that decal from the loader,
        // leaving only Flames. The list shrinks to three buttons on the tap after that.
        File.Delete(Last.Path);
        Tap(3);
        Assert.Single(DecalLoader.Decals);
        Tap(3);
        Assert.Equal(3, Fresh.Find<Transform>("DecalList").childCount);
        // Buying Flames brings the total spent in this test to 3000 of the starting 10000 coins.
        Tap(2);
        Fresh.Click("Buy");
        Fresh.Click("Confirm");
        Assert.Equal((7000, "Flames"), (CoinsController.Coins, Car.CurrentDecal.Default.Name));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ExportSavesToTheGalleryAndImportTakesOnlyADecalSizedImage()
    {
        Play.TuningWithFirstCar();
        Fresh.Click("OpenDecals");
        // Two taps on Flames select it and bring up its actions, Export among them.
        Tap(2);
        Tap(2);
        Fresh.Click("Export");
        Assert.Equal(("Export complete", "The livery was saved to the gallery."), (T("PopUpTitle"), T("PopUpText")));
        // Export writes exactly one file, in the gallery's decal folder, with a name matching
        // Decal_*_1.png.
        Assert.Single(Directory.GetFiles(Path.Combine(Engine.DataPath, "Gallery", "RCD Decals"), "Decal_*_1.png"));
        // Import rejects a 256 x 256 picture with an error pop-up and adds no decal.
        Gallery("small.png", Build.Texture(256, 256, Color.red));
        Fresh.Click("Import");
        Engine.Step();
        Assert.Equal(("ERROR", "The image must be 512 x 512."), (T("PopUpTitle"), T("PopUpText")));
        Assert.Single(DecalLoader.Decals);
        // A 512 x 512 picture is stored byte for byte, and its hash is the MD5 of those bytes. It
        // is then previewed with Buy offered.
        var data = File.ReadAllBytes(Gallery("red.png", Build.Texture(512, 512, Color.red)));
        Fresh.Click("Import");
        Engine.Step();
        Assert.Equal(data, File.ReadAllBytes(Last.Path));
        Assert.Equal(MD5.HashData(data), Last.Hash);
        Assert.Equal(Color.red, ((Texture2D)Shown).GetPixel(9, 9));
        Assert.True(BuyOn);
    }

    [Fact]
    public void EditorSaveRewritesTheFileItsHashAndTheCarsSave()
    {
        var car = Play.TuningWithFirstCar();
        Fresh.Click("OpenDecals");
        // Appending bytes to the PNG means no re-encoded file can match it, so a changed hash
        // after Save shows that the file was rewritten.
        var path = Gallery("red.png", Build.Texture(512, 512, Color.red));
        File.AppendAllText(path, "tail");
        Fresh.Click("Import");
        Engine.Step();
        Fresh.Click("Buy");
        Fresh.Click("Confirm");
        var decal = Last;
        var old = decal.Hash;
        Tap(3);
        // Edit, Save and Confirm close the editor, store the MD5 of the new file bytes as the hash
        // and keep the picture red.
        Fresh.Click("Edit");
        Fresh.Click("Save");
        Fresh.Click("Confirm");
        Assert.False(On("DecalEditor"));
        Assert.Equal(MD5.HashData(File.ReadAllBytes(decal.Path)), decal.Hash);
        Assert.NotEqual(old, decal.Hash);
        Assert.Equal(Color.red, ((Texture2D)Shown).GetPixel(9, 9));
        // The restart checks that the car's save still names the same livery file after the
        // rewrite.
        Fresh.Restart();
        Assert.Equal(decal.Path, Car.CurrentDecal.Path);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EditorUndoesOneStrokeErasesTakesAGalleryBrushAndMovesTheCamera()
    {
        Play.TuningWithFirstCar();
        Fresh.Click("OpenDecals");
        Tap(1);
        // With Erase on, a stroke turns on the ERASE_ENABLE keyword of InkCanvasMaterial's static
        // paint material.
        Fresh.Set("Erase", "true");
        Touch("Decals_Meshes");
        var paint = (Material)typeof(InkCanvasMaterial).GetField("paintMainMaterial", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.Contains("ERASE_ENABLE", paint.shaderKeywords);
        // After two strokes, one Undo makes the Undo button inactive, so only the last stroke can
        // be undone.
        Touch("Decals_Meshes");
        Fresh.Click("Undo");
        Assert.Equal("no active button Undo", Host.Play("click Undo"));
        // A 200 x 100 brush from the gallery is shown 202 tall, with a clear corner and green at
        // (100, 100). A picture brush also disables the Color button.
        Gallery("brush.png", Build.Texture(200, 100, Color.green));
        Fresh.Click("LoadBrush");
        Engine.Step();
        var brush = (Texture2D)Fresh.Find<RawImage>("BrushPreview").texture;
        Assert.Equal((202, Color.clear, Color.green), (brush.height, brush.GetPixel(0, 0), brush.GetPixel(100, 100)));
        Assert.False(Fresh.Find<Button>("Color").interactable);
        // Camera mode hides the tools. A one-finger drag of 50 sets the camera's yaw to 91
        // degrees, and a two-finger spread of 300 sets its distance from the car to 2. A
        // three-finger drag of -50 then moves the camera until the car sits at local x -1.
        Fresh.Set("CameraMove", "true");
        Assert.False(On("Tools"));
        var camera = Camera.main.transform;
        var center = GarageController.CurrentCar.transform.position;
        Input.SetTouches(new Touch { deltaPosition = new Vector2(50, 0) });
        Engine.Step();
        Assert.Equal(91f, camera.eulerAngles.y, 3);
        Input.SetTouches(new Touch { position = new Vector2(0, 0) }, new Touch { position = new Vector2(300, 0), deltaPosition = new Vector2(300, 0) });
        Engine.Step();
        Assert.Equal(2f, (camera.position - center).magnitude, 3);
        Input.SetTouches(new Touch { deltaPosition = new Vector2(-50, 0) }, new Touch(), new Touch());
        Engine.Step();
        Assert.Equal(-1f, camera.worldToLocalMatrix.MultiplyPoint3x4(center).x, 3);
    }

    [Fact]
    public void StickerIsFreeOnAFreeDecalsCarAndNotBoughtWithoutCoins()
    {
        var car = Play.TuningWithFirstCar();
        // On a car with FreeDecals the button shows no price, and Buy saves the decal file without
        // taking coins.
        car.FreeDecals = true;
        Fresh.Click("OpenStickers");
        Assert.Equal("Buy ", T("BuyText"));
        Touch("DecalsCopy");
        Fresh.Click("Buy");
        Assert.Equal(10000, CoinsController.Coins);
        Assert.True(File.Exists(Path.Combine(Engine.DataPath, car.GarageObj.ID)));
        car.FreeDecals = false;
        // With 500 coins a paid sticker is not bought: the not-enough window appears, the coins
        // stay and Buy stays enabled.
        CoinsController.SubtractCoins(9500);
        Touch("DecalsCopy");
        Fresh.Click("Buy");
        Assert.Equal(500, CoinsController.Coins);
        Assert.True(On("NotEnough") && StickerBuy.interactable);
    }
}
