/*
 * Opens files or folders from a picker, a drag and drop or the first command-line argument, and
 * passes them to a FileNavigator that tracks the current file and its position. A DocumentRenderer
 * then shows the current file page by page. DisplayCurrentAsync is the central path: it disposes
 * the old renderer, opens a new one, renders page 0 and refreshes zoom, title and buttons.
 * ApplyZoom, UpdateTitle and UpdateNavButtons all read the shared fields _renderer,
 * _currentRender, _currentPage, _zoomMode and _viewAll. Page buttons, the thumbnail sidebar and
 * the all-pages grid render pages on demand through the same renderer. Keyboard shortcuts call the
 * same click handlers with null sender and args.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TheSwiper.Models;
using TheSwiper.Services;

namespace TheSwiper;

public sealed partial class MainWindow : Microsoft.UI.Xaml.Window
{
    /// <summary>
    /// Renderer for the open document. It is replaced on each file change and is null when nothing
    /// is shown or opening failed.
    /// </summary>
    private DocumentRenderer? _renderer;
    /// <summary>
    /// Result of the last page render. ApplyZoom takes its image from here, and UpdateTitle takes
    /// its original pixel size.
    /// </summary>
    private RenderResult? _currentRender;
    /// <summary>
    /// Zero-based page index into _renderer. It is reset to 0 for each new file and shown to the
    /// user as _currentPage + 1.
    /// </summary>
    private int _currentPage;
    /// <summary>
    /// Current zoom mode, set from ZoomCombo's index. It starts as fit-to-page.
    /// </summary>
    private ViewZoomMode _zoomMode = ViewZoomMode.FitPage;
    /// <summary>
    /// True while the all-pages grid replaces the single image. While it is set, the page step
    /// buttons are hidden and thumbnail clicks are ignored.
    /// </summary>
    private bool _viewAll;
    /// <summary>
    /// Holds the file list and the current position. Every open, next, previous and delete goes
    /// through it.
    /// </summary>
    private readonly FileNavigator _navigator = new FileNavigator();

    /// <summary>
    /// Extends the content into the title bar with TitleBar as its drag region, sets the size and
    /// icon, and registers shortcuts and the close handler. It then starts the launch open flow
    /// without awaiting it, so the constructor returns at once.
    /// </summary>
    public MainWindow()
    {
        InitializeComponent();
        Title = "The Swiper";
        ExtendsContentIntoTitleBar = true;
        SetTitleBar(TitleBar);

        AppWindow.Resize(new Windows.Graphics.SizeInt32(900, 700));
        AppWindow.SetIcon("Assets/TheSwiper.ico");

        SetupKeyboardShortcuts();
        Closed += MainWindow_Closed;
        // The task is discarded, and ShowOpenDialogOnLaunchAsync catches its own exceptions so
        // none go unobserved.
        _ = ShowOpenDialogOnLaunchAsync();
    }

    /// <summary>
    /// Opens the first command-line argument if it names an existing file or folder. Otherwise it
    /// shows the file picker.
    /// </summary>
    private async Task ShowOpenDialogOnLaunchAsync()
    {
        try
        {
            await Task.Delay(100);
            // args[0] is the program itself, so the path to open is args[1]. Any further arguments
            // are ignored.
            var args = Environment.GetCommandLineArgs();
            if (args.Length > 1 && (System.IO.File.Exists(args[1]) || System.IO.Directory.Exists(args[1])))
            {
                await OpenPathAsync(args[1]);
                return;
            }
            // OpenFile_Click uses neither sender nor args, so passing null is harmless.
            OpenFile_Click(null!, null!);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Registers window-wide shortcuts on RootGrid. Ctrl+O opens the Open drop-down's flyout rather
    /// than a picker. Left and Right step between files, Page Up and Page Down step between pages,
    /// and Delete asks to delete the current file.
    /// </summary>
    private void SetupKeyboardShortcuts()
    {
        var openAccel = new Microsoft.UI.Xaml.Input.KeyboardAccelerator
        {
            Key = Windows.System.VirtualKey.O,
            Modifiers = Windows.System.VirtualKeyModifiers.Control
        };
        openAccel.Invoked += (_, _) =>
        {
            OpenDropDown.Flyout.ShowAt(OpenDropDown);
        };
        RootGrid.KeyboardAccelerators.Add(openAccel);

        var prevAccel = new Microsoft.UI.Xaml.Input.KeyboardAccelerator
        {
            Key = Windows.System.VirtualKey.Left
        };
        // The handlers ignore sender and args, so null! only satisfies their signatures.
        prevAccel.Invoked += (_, _) => PrevFile_Click(null!, null!);
        RootGrid.KeyboardAccelerators.Add(prevAccel);

        var nextAccel = new Microsoft.UI.Xaml.Input.KeyboardAccelerator
        {
            Key = Windows.System.VirtualKey.Right
        };
        nextAccel.Invoked += (_, _) => NextFile_Click(null!, null!);
        RootGrid.KeyboardAccelerators.Add(nextAccel);

        var prevPageAccel = new Microsoft.UI.Xaml.Input.KeyboardAccelerator
        {
            Key = Windows.System.VirtualKey.PageUp
        };
        prevPageAccel.Invoked += (_, _) => PrevPage_Click(null!, null!);
        RootGrid.KeyboardAccelerators.Add(prevPageAccel);

        var nextPageAccel = new Microsoft.UI.Xaml.Input.KeyboardAccelerator
        {
            Key = Windows.System.VirtualKey.PageDown
        };
        nextPageAccel.Invoked += (_, _) => NextPage_Click(null!, null!);
        RootGrid.KeyboardAccelerators.Add(nextPageAccel);

        var deleteAccel = new Microsoft.UI.Xaml.Input.KeyboardAccelerator
        {
            Key = Windows.System.VirtualKey.Delete
        };
        deleteAccel.Invoked += (_, _) => DeleteFile_Click(null!, null!);
        RootGrid.KeyboardAccelerators.Add(deleteAccel);
    }

    /// <summary>
    /// Shows a single-file picker with the supported types plus "*", so any file can still be
    /// chosen. A cancelled pick returns null and nothing changes.
    /// </summary>
    private async void OpenFile_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        var picker = new Windows.Storage.Pickers.FileOpenPicker();
        picker.FileTypeFilter.Add(".pdf");
        picker.FileTypeFilter.Add(".svg");
        picker.FileTypeFilter.Add(".png");
        picker.FileTypeFilter.Add(".jpg");
        picker.FileTypeFilter.Add(".jpeg");
        picker.FileTypeFilter.Add(".gif");
        picker.FileTypeFilter.Add(".bmp");
        picker.FileTypeFilter.Add(".tiff");
        picker.FileTypeFilter.Add(".tif");
        picker.FileTypeFilter.Add(".webp");
        picker.FileTypeFilter.Add(".ico");
        picker.FileTypeFilter.Add(".xpm");
        picker.FileTypeFilter.Add("*");
        picker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.PicturesLibrary;

        // A desktop WinUI app has to attach the picker to its window handle before showing it.
        var hwnd = WinRT.Interop.WindowNative.GetWindowHandle(this);
        WinRT.Interop.InitializeWithWindow.Initialize(picker, hwnd);

        var file = await picker.PickSingleFileAsync();
        if (file != null)
        {
            await OpenPathAsync(file.Path);
        }
    }

    /// <summary>
    /// Works the same way for folders. The folder path goes to OpenPathAsync, which takes the
    /// folder branch.
    /// </summary>
    private async void OpenFolder_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        var picker = new Windows.Storage.Pickers.FolderPicker();
        picker.FileTypeFilter.Add("*");
        picker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.PicturesLibrary;

        var hwnd = WinRT.Interop.WindowNative.GetWindowHandle(this);
        WinRT.Interop.InitializeWithWindow.Initialize(picker, hwnd);

        var folder = await picker.PickSingleFolderAsync();
        if (folder != null)
        {
            await OpenPathAsync(folder.Path);
        }
    }

    /// <summary>
    /// Checks for a directory before a file, and ignores a path that is neither. If SetFolder or
    /// SetFile returns false, the current display stays as it is.
    /// </summary>
    private async Task OpenPathAsync(string path)
    {
        if (System.IO.Directory.Exists(path))
        {
            if (_navigator.SetFolder(path))
            {
                await DisplayCurrentAsync();
            }
        }
        else if (System.IO.File.Exists(path))
        {
            if (_navigator.SetFile(path))
            {
                await DisplayCurrentAsync();
            }
        }
    }

    /// <summary>
    /// Clears the view, disposes the old renderer, opens the current file, renders its first page
    /// and refreshes zoom, title and buttons. Another display call can run during either await, so
    /// after each await this call checks that it is still the latest and stops if not.
    /// </summary>
    private async Task DisplayCurrentAsync()
    {
        var file = _navigator.Current;
        if (file == null) return;

        // Clear the image before opening a new document.
        MainImage.Source = null;
        _currentRender = null;
        // Records which renderer this call saw. For example, calls A and B both start while R1 is
        // set, and B finishes first and stores R2. A then finds R2 instead of R1 and disposes its
        // own renderer.
        var previous = _renderer;
        _renderer?.Dispose();

        var renderer = await DocumentRenderer.OpenAsync(file);
        // A display call that started during the await has moved to another file or already set
        // its own renderer, so this one is disposed and dropped.
        if (file != _navigator.Current || _renderer != previous)
        {
            renderer?.Dispose();
            return;
        }
        _renderer = renderer;
        // When OpenAsync yields null, nothing is shown and _renderer stays null, so the page and
        // zoom handlers return early.
        if (_renderer == null) return;

        // Reset view state for new file
        if (_viewAll)
        {
            _viewAll = false;
            ViewAllCheck.IsChecked = false;
            ShowSingleView();
        }
        if (SidebarToggle.IsChecked == true)
        {
            SidebarToggle.IsChecked = false;
        }

        // Close sidebar for new file
        MainSplitView.IsPaneOpen = false;

        // A new file always starts on its first page.
        _currentPage = 0;
        var render = await _renderer.RenderPageAsync(_currentPage);
        // A display call that started during the render has replaced the renderer, so this page
        // is not shown over the newer file.
        if (_renderer != renderer) return;
        _currentRender = render;

        if (_currentRender == null) return;

        ApplyZoom();
        UpdateTitle();
        UpdateNavButtons();
    }

    /// <summary>
    /// Shows the file name, the navigator's index and count, and the page's original size. The page
    /// label appears only when PageCount is above 1.
    /// </summary>
    private void UpdateTitle()
    {
        var file = _navigator.Current;
        if (file == null)
        {
            TitleText.Text = "The Swiper";
            SubtitleText.Text = string.Empty;
            return;
        }

        TitleText.Text = System.IO.Path.GetFileName(file);

        var info = $"{_navigator.CurrentIndex} / {_navigator.FileCount}";
        if (_currentRender != null)
        {
            info += $"  ({_currentRender.OriginalWidth} × {_currentRender.OriginalHeight})";
        }
        SubtitleText.Text = info;

        if (_renderer != null && _renderer.PageCount > 1)
        {
            PageLabel.Text = $"Page {_currentPage + 1} / {_renderer.PageCount}";
            PageLabel.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
        }
        else
        {
            PageLabel.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Enables the file buttons from the navigator's state and shows page controls only for
    /// multi-page documents. In grid view the page step buttons stay hidden because every page is
    /// already on screen.
    /// </summary>
    private void UpdateNavButtons()
    {
        PrevFileBtn.IsEnabled = _navigator.HasPrevious;
        NextFileBtn.IsEnabled = _navigator.HasNext;
        DeleteBtn.IsEnabled = _navigator.Current != null;

        var hasMultiPages = _renderer != null && _renderer.PageCount > 1;

        PrevPageBtn.Visibility = (hasMultiPages && !_viewAll) ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
        NextPageBtn.Visibility = (hasMultiPages && !_viewAll) ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
        ViewAllCheck.Visibility = hasMultiPages ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
        SidebarToggle.Visibility = hasMultiPages ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;

        if (hasMultiPages && !_viewAll)
        {
            // For a 3-page document at _currentPage 2, Previous is enabled and Next is disabled,
            // since 2 equals PageCount - 1.
            PrevPageBtn.IsEnabled = _currentPage > 0;
            NextPageBtn.IsEnabled = _currentPage < _renderer!.PageCount - 1;
        }
    }

    /// <summary>
    /// Sets image sizing and scroll bars for _zoomMode, then assigns the bitmap, or the SVG source
    /// when there is no bitmap. It returns early when there is no render or no image.
    /// </summary>
    private void ApplyZoom()
    {
        if (_currentRender == null) return;

        var source = (Microsoft.UI.Xaml.Media.ImageSource?)_currentRender.BitmapImage ?? _currentRender.SvgImageSource;
        if (source == null) return;

        // Fit modes set Width and Height to NaN (auto) so the image follows the viewport. They
        // then choose the Stretch value and which axis may scroll.
        if (_zoomMode is ViewZoomMode.FitPage or ViewZoomMode.FitWidth or ViewZoomMode.FitHeight)
        {
            // FitWidth uses UniformToFill with vertical scrolling, so extra height can be
            // scrolled. FitHeight allows horizontal scrolling instead.
            MainImage.Stretch = _zoomMode switch
            {
                ViewZoomMode.FitPage => Microsoft.UI.Xaml.Media.Stretch.Uniform,
                ViewZoomMode.FitWidth => Microsoft.UI.Xaml.Media.Stretch.UniformToFill,
                ViewZoomMode.FitHeight => Microsoft.UI.Xaml.Media.Stretch.Uniform,
                _ => Microsoft.UI.Xaml.Media.Stretch.Uniform
            };
            MainImage.Width = double.NaN;
            MainImage.Height = double.NaN;

            ImageScrollViewer.HorizontalScrollBarVisibility = _zoomMode == ViewZoomMode.FitHeight
                ? Microsoft.UI.Xaml.Controls.ScrollBarVisibility.Auto
                : Microsoft.UI.Xaml.Controls.ScrollBarVisibility.Disabled;
            ImageScrollViewer.VerticalScrollBarVisibility = _zoomMode == ViewZoomMode.FitWidth
                ? Microsoft.UI.Xaml.Controls.ScrollBarVisibility.Auto
                : Microsoft.UI.Xaml.Controls.ScrollBarVisibility.Disabled;
        }
        else
        {
            // Fixed modes size the image from the page's original size. An 800 × 600 page at
            // Fixed200 becomes 1600 × 1200, Fill stretches it to exactly those bounds, and both
            // scroll bars turn on.
            double scale = _zoomMode switch
            {
                ViewZoomMode.Fixed50 => 0.5,
                ViewZoomMode.Fixed100 => 1.0,
                ViewZoomMode.Fixed200 => 2.0,
                _ => 1.0
            };

            MainImage.Width = _currentRender.OriginalWidth * scale;
            MainImage.Height = _currentRender.OriginalHeight * scale;
            MainImage.Stretch = Microsoft.UI.Xaml.Media.Stretch.Fill;

            ImageScrollViewer.HorizontalScrollBarVisibility = Microsoft.UI.Xaml.Controls.ScrollBarVisibility.Auto;
            ImageScrollViewer.VerticalScrollBarVisibility = Microsoft.UI.Xaml.Controls.ScrollBarVisibility.Auto;
        }

        MainImage.Source = source;
    }

    /// <summary>
    /// Maps the combo index to a mode in the order of the combo's items. Any other index, such as
    /// -1 for no selection, falls back to FitPage. The new mode is applied to the current page at
    /// once.
    /// </summary>
    private void ZoomCombo_SelectionChanged(object sender, Microsoft.UI.Xaml.Controls.SelectionChangedEventArgs e)
    {
        _zoomMode = ZoomCombo.SelectedIndex switch
        {
            0 => ViewZoomMode.FitPage,
            1 => ViewZoomMode.FitWidth,
            2 => ViewZoomMode.FitHeight,
            3 => ViewZoomMode.Fixed50,
            4 => ViewZoomMode.Fixed100,
            5 => ViewZoomMode.Fixed200,
            _ => ViewZoomMode.FitPage
        };
        ApplyZoom();
    }

    /// <summary>
    /// Redisplays only when the navigator reports that it moved, so nothing happens at either end.
    /// </summary>
    private async void PrevFile_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if (_navigator.Previous())
        {
            await DisplayCurrentAsync();
        }
    }

    private async void NextFile_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if (_navigator.Next())
        {
            await DisplayCurrentAsync();
        }
    }

    /// <summary>
    /// Steps back one page and renders it again, and the sidebar selection follows. The bounds
    /// check makes this a no-op on page 0 or with no document.
    /// </summary>
    private async void PrevPage_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if (_renderer == null || _currentPage <= 0) return;
        _currentPage--;
        _currentRender = await _renderer.RenderPageAsync(_currentPage);
        ApplyZoom();
        UpdateTitle();
        UpdateNavButtons();
        UpdateThumbnailSelection();
    }

    /// <summary>
    /// Works like PrevPage_Click, but stops at the last page, PageCount - 1.
    /// </summary>
    private async void NextPage_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if (_renderer == null || _currentPage >= _renderer.PageCount - 1) return;
        _currentPage++;
        _currentRender = await _renderer.RenderPageAsync(_currentPage);
        ApplyZoom();
        UpdateTitle();
        UpdateNavButtons();
        UpdateThumbnailSelection();
    }

    /// <summary>
    /// Selects the thumbnail at the current page's position, but only when the pane is open and the
    /// list has that many items.
    /// </summary>
    private void UpdateThumbnailSelection()
    {
        if (MainSplitView.IsPaneOpen && ThumbnailList.Items.Count > _currentPage)
        {
            ThumbnailList.SelectedIndex = _currentPage;
        }
    }

    /// <summary>
    /// Switches between the single image and the grid of all pages, then refreshes the buttons and
    /// title for the new mode.
    /// </summary>
    private async void ViewAllCheck_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        _viewAll = ViewAllCheck.IsChecked == true;
        if (_viewAll)
        {
            await ShowGridViewAsync();
        }
        else
        {
            ShowSingleView();
            ApplyZoom();
        }
        UpdateNavButtons();
        UpdateTitle();
    }

    /// <summary>
    /// Renders every page in order and builds a tile of image plus one-based page number for each.
    /// Pages whose result has no bitmap are skipped. The repeater receives the list only after all
    /// pages are rendered.
    /// </summary>
    private async Task ShowGridViewAsync()
    {
        if (_renderer == null || _renderer.PageCount <= 1) return;

        // Drops the old tiles and hides the single image before rendering starts.
        GridRepeater.ItemsSource = null;
        ImageScrollViewer.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
        GridScrollViewer.Visibility = Microsoft.UI.Xaml.Visibility.Visible;

        var items = new List<Microsoft.UI.Xaml.Controls.StackPanel>();

        for (int i = 0; i < _renderer.PageCount; i++)
        {
            var result = await _renderer.RenderPageAsync(i);
            if (result?.BitmapImage == null) continue;

            var image = new Microsoft.UI.Xaml.Controls.Image
            {
                Source = result.BitmapImage,
                Stretch = Microsoft.UI.Xaml.Media.Stretch.Uniform,
                MaxHeight = 280,
                MaxWidth = 200
            };

            var pageLabel = new Microsoft.UI.Xaml.Controls.TextBlock
            {
                Text = (i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture),
                HorizontalAlignment = Microsoft.UI.Xaml.HorizontalAlignment.Center,
                Margin = new Microsoft.UI.Xaml.Thickness(0, 4, 0, 0)
            };

            var stack = new Microsoft.UI.Xaml.Controls.StackPanel
            {
                Orientation = Microsoft.UI.Xaml.Controls.Orientation.Vertical,
                Margin = new Microsoft.UI.Xaml.Thickness(4)
            };
            stack.Children.Add(image);
            stack.Children.Add(pageLabel);
            items.Add(stack);
        }

        GridRepeater.ItemsSource = items;
    }

    /// <summary>
    /// Releases the grid tiles and switches back to the scrollable single image.
    /// </summary>
    private void ShowSingleView()
    {
        GridRepeater.ItemsSource = null;
        GridScrollViewer.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
        ImageScrollViewer.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
    }

    /// <summary>
    /// Opens or closes the pane to match the toggle and rebuilds the thumbnails each time it opens.
    /// Errors while rebuilding are caught, leaving whatever tiles were already added.
    /// </summary>
    private async void SidebarToggle_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        bool isOpen = SidebarToggle.IsChecked == true;
        MainSplitView.IsPaneOpen = isOpen;
        if (isOpen)
        {
            try
            {
                await PopulateThumbnailsAsync();
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Rebuilds the list from scratch. Old images lose their sources before the items are cleared,
    /// then each page with a bitmap gets a tile.
    /// </summary>
    private async Task PopulateThumbnailsAsync()
    {
        if (_renderer == null || _renderer.PageCount <= 1) return;

        foreach (var itemObj in ThumbnailList.Items)
        {
            if (itemObj is Microsoft.UI.Xaml.Controls.StackPanel stack)
            {
                foreach (Microsoft.UI.Xaml.UIElement child in stack.Children)
                {
                    if (child is Microsoft.UI.Xaml.Controls.Image img)
                    {
                        img.Source = null;
                    }
                }
            }
        }
        ThumbnailList.Items.Clear();

        for (int i = 0; i < _renderer.PageCount; i++)
        {
            var result = await _renderer.RenderPageAsync(i);
            if (result?.BitmapImage == null) continue;

            var image = new Microsoft.UI.Xaml.Controls.Image
            {
                Source = result.BitmapImage,
                Stretch = Microsoft.UI.Xaml.Media.Stretch.Uniform,
                MaxWidth = 120,
                MaxHeight = 160
            };

            var pageLabel = new Microsoft.UI.Xaml.Controls.TextBlock
            {
                Text = $"Page {i + 1}",
                HorizontalAlignment = Microsoft.UI.Xaml.HorizontalAlignment.Center,
                Margin = new Microsoft.UI.Xaml.Thickness(0, 4, 0, 0)
            };

            var stack = new Microsoft.UI.Xaml.Controls.StackPanel
            {
                Orientation = Microsoft.UI.Xaml.Controls.Orientation.Vertical,
                Margin = new Microsoft.UI.Xaml.Thickness(4)
            };
            stack.Children.Add(image);
            stack.Children.Add(pageLabel);
            // Stored as an int to match the int Tag pattern in ThumbnailList_ItemClick.
            stack.Tag = i;

            ThumbnailList.Items.Add(stack);
        }

        // Selects the tile at the current page's position if the list reaches it.
        if (_currentPage >= 0 && _currentPage < ThumbnailList.Items.Count)
        {
            ThumbnailList.SelectedIndex = _currentPage;
        }
    }

    /// <summary>
    /// Jumps to the clicked page in single view, and does nothing in grid view or when no document
    /// is open. An item without an int Tag yields -1 and is ignored.
    /// </summary>
    private async void ThumbnailList_ItemClick(object sender, Microsoft.UI.Xaml.Controls.ItemClickEventArgs e)
    {
        if (_renderer == null || _viewAll) return;
        // Each thumbnail carries its page index in Tag, as skipped pages shift list positions.
        var index = e.ClickedItem is Microsoft.UI.Xaml.FrameworkElement { Tag: int page } ? page : -1;
        if (index >= 0 && index < _renderer.PageCount)
        {
            _currentPage = index;
            _currentRender = await _renderer.RenderPageAsync(_currentPage);
            ApplyZoom();
            UpdateTitle();
            UpdateNavButtons();
        }
    }

    /// <summary>
    /// Accepts the drag as a copy only when it carries files or folders. Otherwise no drop is
    /// allowed.
    /// </summary>
    private void ContentGrid_DragOver(object sender, Microsoft.UI.Xaml.DragEventArgs e)
    {
        if (e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems))
        {
            e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;
        }
    }

    /// <summary>
    /// Opens only the first dropped item and ignores the rest.
    /// </summary>
    private async void ContentGrid_Drop(object sender, Microsoft.UI.Xaml.DragEventArgs e)
    {
        if (e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems))
        {
            var items = await e.DataView.GetStorageItemsAsync();
            if (items.Count > 0)
            {
                await OpenPathAsync(items[0].Path);
            }
        }
    }

    private void ContentGrid_RightTapped(object sender, Microsoft.UI.Xaml.Input.RightTappedRoutedEventArgs e)
    {
    }

    /// <summary>
    /// Opens the current file in the system's default app. A failure to get or launch the file is
    /// caught and ignored.
    /// </summary>
    private async void OpenInDefault_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        var file = _navigator.Current;
        if (file == null) return;
        try
        {
            var storageFile = await Windows.Storage.StorageFile.GetFileFromPathAsync(file);
            await Windows.System.Launcher.LaunchFileAsync(storageFile);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Works like OpenInDefault_Click, but asks the system to show its app chooser first.
    /// </summary>
    private async void OpenWith_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        var file = _navigator.Current;
        if (file == null) return;
        try
        {
            var storageFile = await Windows.Storage.StorageFile.GetFileFromPathAsync(file);
            var options = new Windows.System.LauncherOptions { DisplayApplicationPicker = true };
            await Windows.System.Launcher.LaunchFileAsync(storageFile, options);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Asks for confirmation with Cancel as the default button, deletes the file from disk, then
    /// has the navigator remove it. If the delete throws, nothing else changes.
    /// </summary>
    private async void DeleteFile_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        var file = _navigator.Current;
        if (file == null) return;

        var fileName = System.IO.Path.GetFileName(file);
        var dialog = new Microsoft.UI.Xaml.Controls.ContentDialog
        {
            Title = "Delete File?",
            Content = $"\"{fileName}\" will be permanently deleted.",
            PrimaryButtonText = "Delete",
            CloseButtonText = "Cancel",
            DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Close,
            XamlRoot = this.Content.XamlRoot
        };

        var result = await dialog.ShowAsync();
        if (result != Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary) return;

        try
        {
            System.IO.File.Delete(file);
        }
        catch (Exception)
        {
            return;
        }

        // When RemoveCurrent returns true, the file that is now current is displayed. Otherwise
        // the renderer is disposed and the image, title and page controls are reset by hand, and
        // UpdateNavButtons reads the navigator's new state.
        if (_navigator.RemoveCurrent())
        {
            await DisplayCurrentAsync();
        }
        else
        {
            _renderer?.Dispose();
            _renderer = null;
            _currentRender = null;
            MainImage.Source = null;
            TitleText.Text = "The Swiper";
            SubtitleText.Text = string.Empty;
            PageLabel.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
            ViewAllCheck.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
            SidebarToggle.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
            MainSplitView.IsPaneOpen = false;
            UpdateNavButtons();
        }
    }

    /// <summary>
    /// Disposes the open renderer when the window closes.
    /// </summary>
    private void MainWindow_Closed(object sender, Microsoft.UI.Xaml.WindowEventArgs args)
    {
        _renderer?.Dispose();
        _renderer = null;
    }

    /// <summary>
    /// Builds an About dialog with version, build and runtime details. The build time is the last
    /// write time of the assembly file, or of the process executable when the assembly location is
    /// empty, as in single-file apps. Any failure leaves it as "Unknown".
    /// </summary>
    private async void About_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        var version = "0.2.0";
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();

        var runtimeVersion = System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription;
        var buildDate = "Unknown";
        try
        {
            var location = assembly.Location;
            if (string.IsNullOrEmpty(location))
                location = Environment.ProcessPath ?? string.Empty;
            if (!string.IsNullOrEmpty(location) && System.IO.File.Exists(location))
            {
                var buildTime = System.IO.File.GetLastWriteTimeUtc(location);
                buildDate = buildTime.ToString("yyyy-MM-dd HH:mm:ss UTC", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        catch { }

        var buildConfig = "Release";
        // Commit and branch come from AssemblyMetadata attributes keyed GitCommit and GitBranch,
        // and each shows "unknown" when its attribute is absent.
        var gitCommit = assembly.GetCustomAttributes(false)
            .OfType<System.Reflection.AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == "GitCommit")?.Value ?? "unknown";
        var gitBranch = assembly.GetCustomAttributes(false)
            .OfType<System.Reflection.AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == "GitBranch")?.Value ?? "unknown";
        var debugInfo = $"Git: {gitCommit} ({gitBranch})\nBuilt: {buildDate}\nBuild config: {buildConfig}\nRuntime: {runtimeVersion}";

        var subduedBrush = (Microsoft.UI.Xaml.Media.Brush)Microsoft.UI.Xaml.Application.Current.Resources["TextFillColorSecondaryBrush"];

        var dialog = new Microsoft.UI.Xaml.Controls.ContentDialog
        {
            Title = "About The Swiper",
            Content = new Microsoft.UI.Xaml.Controls.StackPanel
            {
                Spacing = 8,
                Children =
                {
                    new Microsoft.UI.Xaml.Controls.TextBlock
                    {
                        Text = "The Swiper",
                        FontSize = 18,
                        FontWeight = Microsoft.UI.Text.FontWeights.Bold
                    },
                    new Microsoft.UI.Xaml.Controls.TextBlock { Text = $"Version {version}" },
                    new Microsoft.UI.Xaml.Controls.TextBlock { Text = "A file viewer for PDF, SVG, and image files." },
                    new Microsoft.UI.Xaml.Controls.TextBlock { Text = "Developer: Alex Sample" },
                    CreateWebsiteLink("https://viewer-author.example"),
                    new Microsoft.UI.Xaml.Controls.TextBlock { Text = "© 2026 Alex Sample", Foreground = subduedBrush },
                    new Microsoft.UI.Xaml.Controls.TextBlock { Text = "License: MIT" },
                    new Microsoft.UI.Xaml.Controls.TextBlock { Text = "Debug Info", FontSize = 13, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold, Margin = new Microsoft.UI.Xaml.Thickness(0, 8, 0, 0) },
                    new Microsoft.UI.Xaml.Controls.TextBlock { Text = debugInfo, FontSize = 11, Foreground = subduedBrush, IsTextSelectionEnabled = true }
                },
            },
            CloseButtonText = "OK",
            XamlRoot = Content.XamlRoot
        };
        await dialog.ShowAsync();
    }

    /// <summary>
    /// Builds a link button that shows the URL itself. new Uri throws if the string is not an
    /// absolute URI.
    /// </summary>
    private static Microsoft.UI.Xaml.Controls.HyperlinkButton CreateWebsiteLink(string url)
    {
        return new Microsoft.UI.Xaml.Controls.HyperlinkButton
        {
            Content = url,
            NavigateUri = new Uri(url),
            Padding = new Microsoft.UI.Xaml.Thickness(0)
        };
    }
}
