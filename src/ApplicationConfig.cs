/// <summary>
/// What this build of the app offers: the product categories and features it shows, and the
/// device's quality class for the rendering settings.
/// </summary>
public static class ApplicationConfig
{
    public enum DeviceQuality
    {
        LOW,
        MEDIUM,
        HIGH
    }

    public static bool AllowTiles() { return true; }

    public static bool AllowCarpets() { return true; }

    public static bool AllowAreaRugs() { return true; }

    public static bool AllowWallarts() { return true; }

    public static bool AllowWallpapers() { return true; }

    public static bool AllowCountertops() { return true; }

    public static bool AllowFurniture() { return true; }

    public static bool AllowPaintingUndo() { return true; }

    // Test and debug screens are for development builds only
    public static bool AllowTestScreens() { return false; }

    // The inspirations browser links to the VR experience
    public static bool AllowVRButton() { return true; }

    /// <summary>
    /// The device's class, from its number of processor cores.
    /// </summary>
    public static DeviceQuality CurrentDeviceQuality
    {
        get
        {
            int cores = System.Environment.ProcessorCount;
            if (cores >= 6)
            {
                return DeviceQuality.HIGH;
            }
            return cores >= 4 ? DeviceQuality.MEDIUM : DeviceQuality.LOW;
        }
    }
}
