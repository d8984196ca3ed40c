/// <summary>
/// Lookup keys for configuration values. The SocialEnabled constant's key string is just "Social",
/// not its member name.
/// </summary>
public static class ConfigKeys {
    
    public const string StartingCoin = "StartingCoin";
    public const string ReplacePieceBoosterPrice = "ReplacePieceBoosterPrice";
    public const string SocialEnabled = "Social";
    public const string VideoCPM = "VideoCPM";
    public const string IntersCPM = "IntersCPM";

}
