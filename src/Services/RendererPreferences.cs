namespace TheSwiper.Services;

/// <summary>
/// Renderer preferences, loaded once at startup before any window exists.
/// </summary>
public static class RendererPreferences
{
    /// <summary>
    /// Loads the saved preferences. No renderer preference exists yet, so there is nothing to read.
    /// </summary>
    public static void LoadFromSettings()
    {
    }
}
