/*
 * Drives the Shop and Garage scenes through clicks and direct controller calls, then checks the
 * visible text, the coin balance, the garage list and the spawned car. Most tests start from a
 * garage that owns the first car and restart the game to prove that state reaches storage and not
 * just memory. The last tests build saves by hand, in the current layout, in a version-one layout
 * and in a broken form, to check how loading converts them and what happens when they fail. All
 * the car-specific asserts read GarageController.CurrentCar, so they follow whichever car the last
 * spawn produced.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShopGarageTests
{
    /// <summary>
    /// Reads activeSelf, so a hidden parent does not make these report false; they check only the
    /// object's own flag.
    /// </summary>
    static string T(string name) => Fresh.Find<Text>(name).text;
    static bool On(string name) => Fresh.Find<Transform>(name).gameObject.activeSelf;
    /// <summary>
    /// Resolves the controller on every call, so after a restart or a respawn it reads the new car
    /// and never a stale one.
    /// </summary>
    static T C<T>() => GarageController.CurrentCar.GetController<T>();

    // From the Garage back to the Shop, the second car, Buy and Confirm.
    static void BuyCoupe()
    {
        Fresh.Click("Shop");
        Engine.Wait(1);
        Fresh.Click("Next");
        Fresh.Click("Buy");
        Fresh.Click("Confirm");
        // The purchase test checks that Fresh.Scene is "Garage" after this same three-second wait,
        // so callers can rely on being back in the Garage.
        Engine.Wait(3);
    }

    [Fact]
    public void ShopShowsEachCarWithItsNameAndFreeOrLock()
    {
        Fresh.Game();
        // On a first start the first car is offered for nothing, and Previous is disabled because
        // no car comes before it.
        Assert.Equal(("Sedan", "FREE", "Welcome"), (T("CarName"), T("Cost"), T("PopUpTitle")));
        Assert.False(On("Locations"));
        Assert.False(Fresh.Find<Button>("Previous").interactable);
        Fresh.Click("Next");
        // Browsing to the next car also spawns it as CurrentCar. Next is disabled here, so the
        // Coupe is the last car in the list.
        Assert.Equal(("Coupe", "LOCKED", "Coupe"), (T("CarName"), T("Cost"), GarageController.CurrentCar.Name));
        Assert.True(On("Lock") && !On("Buy") && !Fresh.Find<Button>("Next").interactable);
        Fresh.Click("Previous");
        Assert.Equal(("Sedan", "FREE"), (T("CarName"), T("Cost")));
        Assert.True(On("Buy") && !On("Lock"));
        // After a round of browsing, exactly one CarController exists, so each preview replaces
        // the spawned car instead of adding another.
        Assert.Single(Object.FindObjectsOfType<CarController>());
    }

    [Fact]
    public void BuyingACarTakesItsCoinsOrOpensTheNotEnoughPanel()
    {
        Play.GarageWithFirstCar();
        Assert.Equal(10000, CoinsController.Coins);
        Fresh.Click("Shop");
        Engine.Wait(1);
        // Once the Sedan is owned, its price is shown and not FREE.
        Assert.Equal("COST $6,000", T("Cost"));
        Fresh.Click("Next");
        Fresh.Click("Buy");
        Assert.Equal("Buy this car?\n<b>COST $8,000</b>", T("PopUpText"));
        Fresh.Click("Confirm");
        Engine.Wait(3);
        // Worked numbers: 10,000 coins minus the Coupe's 8,000 leaves 2,000, and the garage now
        // holds both cars.
        Assert.Equal(("Garage", 2000, "Coupe"), (Fresh.Scene, CoinsController.Coins, GarageController.CurrentObj.Name));
        Assert.Equal(2, GarageController.Garage.Count);
        Fresh.Click("Shop");
        Engine.Wait(1);
        // The shop reopens on the Sedan at $6,000, which is more than the 2,000 left. Confirming
        // therefore shows NotEnough, stays in the Shop and takes no coins, and the restart checks
        // that the balance was stored.
        Fresh.Click("Buy");
        Fresh.Click("Confirm");
        Engine.Wait(3);
        Assert.True(On("NotEnough"));
        Assert.Equal(("Shop", 2, 2000), (Fresh.Scene, GarageController.Garage.Count, CoinsController.Coins));
        Fresh.Restart();
        Assert.Equal(2000, CoinsController.Coins);
    }

    [Fact]
    public void ChoosingACarInTheGarageListSpawnsItWithItsSave()
    {
        Play.GarageWithFirstCar();
        BuyCoupe();
        var sedan = GarageController.Garage[0];
        // Changes two bytes of the stored Sedan save. The spawned car then has to show a green
        // chassis, which proves the icon spawns from the GarageObj's save and not from prefab
        // defaults.
        sedan.Save[4] = 0;
        sedan.Save[5] = 255;
        var created = new List<CarController>();
        // Collects every car the controller reports as created, so Single below proves that one
        // click gives exactly one spawn.
        GarageController.CarCreated += created.Add;
        var icons = Fresh.Find<CarGarage>().GetComponentsInChildren<GarageCarIcon>();
        Assert.Equal(new[] { "Sedan", "Coupe" }, icons.Select(i => i.GetComponentInChildren<Text>().text));
        icons[0].GetComponent<Button>().Click();
        Engine.Step();
        var car = created.Single();
        Assert.Equal((sedan, car, "Car_Sedan(Clone)"), (GarageController.CurrentObj, GarageController.CurrentCar, car.name));
        Assert.Equal(Color.green, C<ColorController>().GetColor(PartType.Chassis, 0));
        Assert.Single(Object.FindObjectsOfType<CarController>());
        Fresh.Restart();
        // The choice persists: after a restart the same garage entry is still current.
        Assert.Equal(sedan.ID, GarageController.CurrentObj.ID);
    }

    [Fact]
    public void ACarSavedThroughItsControllersLoadsAsSavedAfterARestart()
    {
        var car = Play.GarageWithFirstCar();
        car.GetController<ColorController>().Paint(PartType.Chassis, 1, Color.green);
        car.GetController<DecalController>().CurrentDecal = DecalLoader.Decals[0];
        var wheels = car.GetController<WheelController>();
        wheels.ActiveWheel = new Wheel(1, 2);
        wheels.Purchase();
        car.GetController<SuspensionController>().SetParam(Axle.Rear, AxleParameter.Height, 0.5f);
        // Order matters here. car.Save writes the controllers into GarageObj.Save, SaveGarage
        // stores the garage, and only then is the snapshot taken for comparison after the restart.
        car.Save();
        GarageController.SaveGarage();
        var save = car.GarageObj.Save;
        Fresh.Restart();
        Assert.Equal(save, GarageController.CurrentCar.GetSave());
        Assert.Equal(Color.green, C<ColorController>().GetColor(PartType.Chassis, 1));
        Assert.Equal("Flames", C<DecalController>().CurrentDecal.Default.Name);
        Assert.Equal((1, 2), (C<WheelController>().CurrentWheel.ID, C<WheelController>().CurrentWheel.Size));
        Assert.Equal(0.5f, C<SuspensionController>().GetParam(Axle.Rear, AxleParameter.Height));
        // The server form is checked by feeding its Data array back in as a dictionary keyed
        // "Data1", "Data2", and so on. The result has to rebuild the identical bytes.
        var server = (SaveConverter.ServerCar)SaveConverter.ToServer(GarageController.CurrentObj);
        Assert.Equal(save, SaveConverter.FromServer(server.Data.Select((d, i) => (d, i)).ToDictionary(p => "Data" + (p.i + 1), p => p.d)));
    }

    [Fact]
    public void CoinsCountToTheNewAmountShowingTheChange()
    {
        var car = Play.GarageWithFirstCar();
        CoinsController.AddCoins(1000);
        // Right after AddCoins the label shows the signed change, while the balance is still
        // counting up from 10,000; five steps later it has reached 11,000.
        Assert.Equal(("+1,000", "10,200"), (T("CoinsAdd"), T("Coins")));
        Assert.True(Fresh.Find<Animation>("CoinsIndicator").isPlaying);
        Engine.Step(5);
        Assert.Equal("11,000", T("Coins"));
        // 500, 300 and 200 take the balance from 11,000 back to 10,000. Only the two calls that
        // pass true as the second argument add to SubtractAmount, giving 500 + 300 = 800, and
        // CoinsAdd shows the last change, -200.
        Assert.True(CoinsController.SubtractCoins(500, true, true) && CoinsController.SubtractCoins(300, true));
        Assert.True(CoinsController.SubtractCoins(200));
        Engine.Step(6);
        Assert.Equal(("-200", "10,000"), (T("CoinsAdd"), T("Coins")));
        Assert.Equal((800, 6500), ((int)car.GarageObj.SubtractAmount, (int)car.GarageObj.SellPrice));
        // Against a balance of 10,000, both 10,001 and a negative amount are refused, and the
        // refusal opens NotEnough. SubtractCoinsGaranted still goes through and drives the balance
        // to -1.
        Assert.False(CoinsController.SubtractCoins(10001) || CoinsController.SubtractCoins(-1));
        Assert.True(On("NotEnough"));
        Assert.True(CoinsController.SubtractCoinsGaranted(10001));
        Assert.True(CoinsController.FakeSubtractCoins());
        Assert.Equal(-1, CoinsController.Coins);
    }

    [Fact]
    public void TheCarIconIsKeptAndTheChassisMergedOutsideTuning()
    {
        var car = Play.GarageWithFirstCar();
        var icon = Fresh.Find<GarageCarIcon>().GetComponentInChildren<RawImage>().texture;
        Assert.Equal((256, 128), (icon.width, icon.height));
        // Outside Tuning the separate Chassis object is switched off, and a combined mesh replaces
        // it. That mesh has two sub-meshes: the body paint and a baked texture four pixels wide.
        Assert.False(car.transform.Find("RCC_Chassis/Chassis").gameObject.activeSelf);
        var merged = car.transform.Find("RCC_Chassis/Chassis (Combined)").GetComponent<MeshRenderer>();
        Assert.Equal(2, merged.GetComponent<MeshFilter>().sharedMesh.subMeshCount);
        var materials = merged.sharedMaterials;
        Assert.StartsWith("Car_Body_Paint", materials[0].name);
        var bake = (Texture2D)materials[1].GetTexture("_MainTex");
        Assert.Equal((4, Color.white, Color.black), (bake.width, bake.GetPixel(0, 0), bake.GetPixel(2, 0)));
        SceneManager.LoadScene("Tuning");
        Engine.Step();
        var tuning = Object.Instantiate(CarInformation.Instance.GetPrefab("Car_Sedan")).GetComponent<CarController>();
        // Loading a car in the Tuning scene skips the merge, so no combined chassis exists there.
        tuning.Load(GarageController.CurrentObj);
        Assert.Null(tuning.transform.Find("RCC_Chassis/Chassis (Combined)"));
    }

    [Fact]
    public void ABrokenSaveSellsTheCarAndSpawnsTheNext()
    {
        Play.GarageWithFirstCar();
        BuyCoupe();
        GarageController.CurrentObj = GarageController.Garage[0];
        // Two bytes that cannot load. On restart the Sedan is sold, 2,000 + 6,000 = 8,000 coins,
        // and the Coupe is spawned in its place.
        GarageController.CurrentObj.Save = new byte[] { 3, 1 };
        GarageController.SaveGarage();
        Fresh.Restart();
        Assert.Equal("The car's save is broken. The car was sold.", T("PopUpText"));
        Assert.Equal(("Coupe", 8000), (GarageController.CurrentCar.Name, CoinsController.Coins));
        Assert.Equal("Coupe", Assert.Single(GarageController.Garage).Name);
        var sold = Fresh.Find<CarGarage>().GetComponentInChildren<Button>();
        // Clicking the leftover icon destroys it; Unity's overloaded == makes a destroyed object
        // compare equal to null. The current car and the coins do not change.
        sold.Click();
        Engine.Step();
        Assert.True(sold == null);
        Assert.Equal(("Coupe", 8000), (GarageController.CurrentCar.Name, CoinsController.Coins));
        Assert.Single(Object.FindObjectsOfType<CarController>());
    }

    [Fact]
    public void AVersionOneSaveLoadsAndConvertsToTheCurrentLayout()
    {
        Play.GarageWithFirstCar();
        // Builds a version-one save by hand. It starts with version byte 1 and the int 7000, which
        // comes back as the sell price, followed by named controller slots of ints.
        var stream = new MemoryStream();
        using (var w = new BinaryWriter(stream))
        {
            w.Write((byte)1);
            w.Write(7000);
            w.Write(new byte[3]);
            w.Write(2);
            w.Write(20);
            w.Write("ColorController");
            foreach (var i in new[] { 1, 0, 1065353216, 0, 0 }) w.Write(i);
            w.Write(21);
            w.Write("WheelController");
            foreach (var i in new[] { 1, 2, 1 }) w.Write(i);
            w.Write(false);
            w.Write(2);
            w.Write(1);
        }
        GarageController.CurrentObj.Save = stream.ToArray();
        GarageController.SaveGarage();
        Fresh.Restart();
        var obj = GarageController.CurrentObj;
        Assert.Equal(Color.green, C<ColorController>().GetColor(PartType.Chassis, 0));
        Assert.Equal((2, 1, 7000), (C<WheelController>().CurrentWheel.ID, C<WheelController>().CurrentWheel.Size, (int)obj.SellPrice));
        // Loading reads the old layout but leaves the stored bytes alone. The save is rewritten in
        // the current layout, with first byte 3, only when ToServer is called.
        Assert.Equal(1, obj.Save[0]);
        SaveConverter.ToServer(obj);
        Assert.Equal(3, obj.Save[0]);
        Fresh.Restart();
        Assert.Equal(Color.green, C<ColorController>().GetColor(PartType.Chassis, 0));
        Assert.Equal((2, 7000), (C<WheelController>().CurrentWheel.ID, (int)GarageController.CurrentObj.SellPrice));
    }

    [Fact]
    public void PartSlotsRoundTripThroughTheCarSave()
    {
        Fresh.Game();
        var car = GarageController.CurrentCar;
        byte[] parts = { 1, 3, 1 }, bought = { 2, 0, 1, 0, 0, 0, 1, 1, 0, 0, 255 };
        car.GetController<PartsController>().SetConfig(3, parts);
        car.GetController<PartPurchaser>().SetConfig(3, bought);
        car.Save();
        var saved = car.GetSaveDictionary();
        Assert.Equal(parts, saved["PartsController"]);
        Assert.Equal(bought, saved["PartPurchaser"]);
        var save = car.GetSave();
        // A current save is version 3, and its length is a fixed 17 bytes plus every controller
        // slot. The copy below loaded from it has to serialize back byte for byte.
        Assert.Equal((3, 17 + saved.Values.Sum(v => v.Length)), (save[0], save.Length));
        var other = Object.Instantiate(CarInformation.Instance.GetPrefab("Car_Sedan")).GetComponent<CarController>();
        other.Load(save);
        Assert.Equal(save, other.GetSave());
        // The first byte of the parts slot shows up as the Spoiler's active part ID on the copy.
        Assert.Equal(1, other.GetController<PartsController>().Active(PartType.Spoiler).ID);
    }
}
