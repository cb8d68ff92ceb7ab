/// <summary>
/// Build-wide switches. With NoAds the extra time is granted without a video.
/// </summary>
public static class MivatroSettings
{
    public static bool NoAds = false;
}
