using TheSwiper.Services;

namespace TheSwiper;

public partial class App : global::Microsoft.UI.Xaml.Application
{
    public App()
    {
        InitializeComponent();
        // Preferences are loaded before any window exists, so the first render already sees them.
        RendererPreferences.LoadFromSettings();
    }
}
