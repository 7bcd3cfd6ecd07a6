/*
 * Walks through a first launch: the Shop with the free first car, buying it to reach the Garage,
 * and a restart that lands straight in the Garage with no logged errors.
 */
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartOpensTheShopWithTheFreeFirstCarAndAGarageOpensTheGarage()
    {
        Fresh.Game();
        Assert.Equal("Shop", Fresh.Scene);
        Assert.Equal("Sedan", Fresh.Find<Text>("CarName").text);
        Assert.Equal("FREE", Fresh.Find<Text>("Cost").text);
        Assert.True(PlayFabController.LoggedIn);

        Fresh.Click("Buy");
        Fresh.Click("Confirm");
        UnityEngine.Engine.Wait(3);
        Assert.Equal("Garage", Fresh.Scene);
        Fresh.Restart();
        Assert.Equal("Garage", Fresh.Scene);
        // The restart alone decides the scene, so the stored garage entry has to carry the Sedan's
        // prefab name.
        Assert.Equal("Car_Sedan", GarageController.CurrentCar.GarageObj.Prefab);
        Assert.Empty(UnityEngine.Engine.Errors);
    }
}
