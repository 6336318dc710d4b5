using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Data.Pdf;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Microsoft.UI.Xaml.Media.Imaging;
using TheSwiper.Models;

namespace TheSwiper.Services;

/// <summary>
/// Renders a document (PDF, image) to a bitmap for display.
/// Supports multi-page PDF via PdfDocument.
/// </summary>
public sealed class DocumentRenderer : IDisposable
{
    private PdfDocument? _pdfDoc;
    private string _filepath = string.Empty;
    private int _rasterWidth;
    private int _rasterHeight;
    private int _totalPages = 1;
    private bool _isPdf;

    /// <summary>
    /// Private so instances only come from OpenAsync, which returns null instead of a
    /// half-initialised renderer.
    /// </summary>
    private DocumentRenderer() { }

    /// <summary>Open a document and prepare it for rendering.</summary>
    public static async Task<DocumentRenderer?> OpenAsync(string filepath)
    {
        var renderer = new DocumentRenderer { _filepath = filepath };
        var ext = Path.GetExtension(filepath).ToLowerInvariant();

        // The extension is lowercased first, so ".PDF" also takes the PDF path.
        if (ext == ".pdf")
        {
            try
            {
                var file = await StorageFile.GetFileFromPathAsync(filepath);
                renderer._pdfDoc = await PdfDocument.LoadFromFileAsync(file);
                renderer._totalPages = (int)renderer._pdfDoc.PageCount;
                renderer._isPdf = true;
                // A PDF with zero pages counts as unopenable, so callers never get a renderer with
                // nothing to render.
                return renderer._totalPages > 0 ? renderer : null;
            }
            catch { return null; }
        }

        // Non-PDF: get image dimensions
        try
        {
            // Only the header is decoded here to read the pixel size; the bitmap itself is loaded
            // later in RenderPageAsync.
            using var stream = File.OpenRead(filepath);
            var decoder = await BitmapDecoder.CreateAsync(stream.AsRandomAccessStream());
            renderer._rasterWidth = (int)decoder.PixelWidth;
            renderer._rasterHeight = (int)decoder.PixelHeight;
            renderer._totalPages = 1;
            return renderer;
        }
        catch
        {
            // SVGs may not have intrinsic pixel dimensions.
            if (ext == ".svg")
            {
                // Use a reasonable default for layout
                renderer._rasterWidth = 800;
                // With these placeholder values an SVG reports 800 by 600 whatever its real size.
                renderer._rasterHeight = 600;
                renderer._totalPages = 1;
                return renderer;
            }
            return null;
        }
    }

    public int PageCount => _totalPages;
    public string FilePath => _filepath;

    /// <summary>Whether this document is a multi-page PDF.</summary>
    public bool IsPdf => _isPdf;

    /// <summary>
    /// Render a specific page to a bitmap.
    /// </summary>
    public async Task<RenderResult?> RenderPageAsync(int pageIndex)
    {
        // Out-of-range indexes return null rather than throwing, so callers can step past either
        // end without checking first.
        if (pageIndex < 0 || pageIndex >= _totalPages) return null;

        if (_pdfDoc is not null)
        {
            try
            {
                using var page = _pdfDoc.GetPage((uint)pageIndex);
                using var stream = new InMemoryRandomAccessStream();

                // Scales from PDF points (72 per inch) to 150 DPI, so a 612 by 792 point letter
                // page renders at 1275 by 1650 pixels.
                var options = new PdfPageRenderOptions
                {
                    DestinationWidth = (uint)(page.Size.Width * 150.0 / 72.0),
                    DestinationHeight = (uint)(page.Size.Height * 150.0 / 72.0),
                };

                await page.RenderToStreamAsync(stream, options);
                await stream.FlushAsync();
                // The stream is rewound to the start, because rendering leaves its position at the
                // end and SetSourceAsync reads from the current position.
                stream.Seek(0);

                var bmp = new BitmapImage();
                await bmp.SetSourceAsync(stream);

                return new RenderResult
                {
                    BitmapImage = bmp,
                    OriginalWidth = (int)options.DestinationWidth,
                    OriginalHeight = (int)options.DestinationHeight,
                    TotalPages = _totalPages,
                    CurrentPage = pageIndex,
                    Rendered = true,
                };
            }
            catch { return null; }
        }

        // Non-PDF: load image directly
        try
        {
            // Rendered is false on this path, marking that the image was loaded from the file
            // rather than rasterised from a PDF page.
            var isSvg = Path.GetExtension(_filepath).Equals(".svg", StringComparison.OrdinalIgnoreCase);
            return new RenderResult
            {
                BitmapImage = isSvg ? null : new BitmapImage(new Uri(_filepath)),
                SvgImageSource = isSvg ? new SvgImageSource(new Uri(_filepath)) : null,
                OriginalWidth = _rasterWidth,
                OriginalHeight = _rasterHeight,
                TotalPages = 1,
                CurrentPage = 0,
                Rendered = false,
            };
        }
        catch { return null; }
    }

    public void Dispose()
    {
        // This only drops the reference; after Dispose the PDF path is skipped and RenderPageAsync
        // takes the image path.
        _pdfDoc = null;
    }
}
