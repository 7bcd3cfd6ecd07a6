using System;
using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The player's cars. State is static; the component in the Garage scene spawns the current car.
/// </summary>
public class GarageController : MonoBehaviour
{
    private const string GARAGE_SAVE = "GARAGE";
    private const string CURRENT_CAR_SAVE = "CURRENT_CAR";

    public static readonly List<GarageObj> Garage = new List<GarageObj>();
    public static GarageObj CurrentObj;
    public static Action<CarController> CarCreated;

    public static CarController CurrentCar { get; set; }

    private void Start()
    {
        CreateCurrentCar();
    }

    /// <summary>
    /// One line per car: ID|InstanceID|Prefab|Name|SellPrice|SubtractAmount|Synchronize. The save
    /// bytes of each car are kept under its ID.
    /// </summary>
    public static void Load()
    {
        Garage.Clear();
        var lines = ObscuredPrefs.GetString(GARAGE_SAVE, string.Empty)
            .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var line in lines)
        {
            var fields = line.Split('|');
            Garage.Add(new GarageObj
            {
                ID = fields[0],
                InstanceID = fields[1],
                Prefab = fields[2],
                Name = fields[3],
                SellPrice = int.Parse(fields[4]),
                SubtractAmount = int.Parse(fields[5]),
                Synchronize = bool.Parse(fields[6]),
                Save = ObscuredPrefs.GetByteArray(fields[0])
            });
        }
        var currentId = ObscuredPrefs.GetString(CURRENT_CAR_SAVE, string.Empty);
        CurrentObj = Garage.Find(car => car.ID == currentId) ?? (Garage.Count > 0 ? Garage[0] : null);
    }

    public static void SaveGarage()
    {
        var lines = new List<string>();
        foreach (var car in Garage)
        {
            lines.Add(string.Join("|", car.ID, car.InstanceID, car.Prefab, car.Name, (int)car.SellPrice,
                (int)car.SubtractAmount, car.Synchronize));
            ObscuredPrefs.SetByteArray(car.ID, car.Save);
        }
        ObscuredPrefs.SetString(GARAGE_SAVE, string.Join("\n", lines));
        ObscuredPrefs.SetString(CURRENT_CAR_SAVE, CurrentObj == null ? string.Empty : CurrentObj.ID);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Adds the spawned car, with its save, as the current car.
    /// </summary>
    public static void AddCar()
    {
        CurrentCar.Save();
        CurrentObj = CurrentCar.GarageObj;
        Garage.Add(CurrentObj);
        SaveGarage();
    }

    public static string GetIconPath(string id)
    {
        return Tools.GetDocumentPath() + "/Icons/" + id + ".png";
    }

    /// <summary>
    /// Every caller has just saved the car, so the garage is saved too.
    /// </summary>
    public static void UpdateCarIcon()
    {
        var icon = CurrentCar.CreateIcon();
        var path = GetIconPath(CurrentCar.GarageObj.ID);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, icon.EncodeToPNG());
        Destroy(icon);
        SaveGarage();
    }

    /// <summary>
    /// Sells the current car for its SellPrice; the first remaining car becomes current. Without
    /// force the last car is kept.
    /// </summary>
    public static void Sell(bool force)
    {
        if (!force && Garage.Count <= 1)
            return;
        var car = CurrentCar.GarageObj;
        // Only a car still in the garage is paid for.
        if (Garage.Remove(car))
            CoinsController.AddCoins(car.SellPrice);
        ObscuredPrefs.DeleteKey(car.ID);
        Destroy(CurrentCar.gameObject);
        CurrentCar = null;
        CurrentObj = Garage.Count > 0 ? Garage[0] : null;
        SaveGarage();
    }

    /// <summary>
    /// CarSpawner raises CarCreated. With no car the Shop opens.
    /// </summary>
    public static void CreateCurrentCar()
    {
        if (Garage.Count == 0)
        {
            LoaderUI.instance.LoadScene("Shop");
            return;
        }
        CarSpawner.instance.Spawn(CurrentObj);
    }

    public static GarageObj GenerateGarageObj(string prefab, string name)
    {
        return new GarageObj
        {
            ID = Guid.NewGuid().ToString("N"),
            Prefab = prefab,
            Name = name
        };
    }
}
