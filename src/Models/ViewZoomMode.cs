namespace TheSwiper.Models;

/// <summary>
/// Zoom mode determines how a document is fitted within the viewport.
/// </summary>
public enum ViewZoomMode
{
    /// <summary>
    /// Fit modes scale to the viewport; the Fixed modes use 50, 100 and 200 percent of the original
    /// size.
    /// </summary>
    FitPage,
    FitWidth,
    FitHeight,
    Fixed50,
    Fixed100,
    Fixed200,
}

/// <summary>Result of a render operation, containing the bitmap and metadata.</summary>
public sealed class RenderResult
{
    public Microsoft.UI.Xaml.Media.Imaging.BitmapImage? BitmapImage { get; init; }
    /// <summary>Set instead of BitmapImage for an SVG file, which BitmapImage cannot decode.</summary>
    public Microsoft.UI.Xaml.Media.Imaging.SvgImageSource? SvgImageSource { get; init; }
    public Microsoft.UI.Xaml.Media.Imaging.WriteableBitmap? WriteableBitmap { get; init; }
    /// <summary>
    /// For PDFs these are the 150 DPI render size; for images they are the decoded pixel size.
    /// </summary>
    public int OriginalWidth { get; init; }
    public int OriginalHeight { get; init; }
    public int TotalPages { get; init; } = 1;
    /// <summary>
    /// Zero-based page index.
    /// </summary>
    public int CurrentPage { get; init; }
    public bool Rendered { get; init; }
}
