/// <summary>
/// The ad SDK's type flags.
/// </summary>
public static class AdType
{
    public const int Interstitial = 3;
    public const int RewardedVideo = 128;
}
