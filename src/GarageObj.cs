using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A car in the garage. Save holds CarController.GetSave bytes; ObscuredPrefs keeps them under ID.
/// </summary>
public class GarageObj
{
    public string ID;
    public string InstanceID;
    public string Prefab;
    public string Name;
    public byte[] Save = new byte[0];
    public ObscuredInt SellPrice;
    public ObscuredInt SubtractAmount;
    public bool Synchronize;
}
