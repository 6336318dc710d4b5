/*
 * Starts the app by loading renderer preferences while the app is constructed, then creates and
 * activates the main window when it launches.
 */
using TheSwiper.Services;

namespace TheSwiper;

public partial class App : global::Microsoft.UI.Xaml.Application
{
    private MainWindow? _window;

    public App()
    {
        InitializeComponent();
        RendererPreferences.LoadFromSettings();
    }

    /// <summary>
    /// Creates the main window and shows it.
    /// </summary>
    protected override void OnLaunched(Microsoft.UI.Xaml.LaunchActivatedEventArgs args)
    {
        _window = new MainWindow();
        _window.Activate();
    }
}
