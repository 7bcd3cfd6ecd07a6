/// <summary>
/// A car's two axles; serialized as integers like AxleParameter.
/// </summary>
public enum Axle
{
    Front,
    Rear
}
