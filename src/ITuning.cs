/// <summary>
/// A car's tuning controller; CarController keeps its GetConfig bytes under the controller's type
/// name.
/// </summary>
public interface ITuning
{
    void SetConfig(byte saveVersion, byte[] data);

    /// <summary>
    /// SetConfig, then shows the result on the car.
    /// </summary>
    void SetEnableConfig(byte saveVersion, byte[] data);

    byte[] GetConfig();
}
