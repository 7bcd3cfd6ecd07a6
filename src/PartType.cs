/// <summary>
/// Saved as a byte, and the paint type buttons are named after the members.
/// </summary>
public enum PartType
{
    Chassis,
    Wheel,
    Bumper,
    Spoiler,
    Hood,
    Mirror
}
