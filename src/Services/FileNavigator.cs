/*
 * Keeps a name-sorted list of the supported files in one folder and a cursor into it. SetFolder
 * and SetFile rebuild the list through ScanFolder and then place the cursor. Next, Previous and
 * RemoveCurrent move the cursor, and an index of -1 means there is no current file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TheSwiper.Services;

/// <summary>
/// Navigates through files in a directory, sorted by name.
/// Supports filtering by extension (images, PDF).
/// </summary>
public sealed class FileNavigator
{
    /// <summary>
    /// Matching ignores case, so "photo.PNG" counts as a supported file.
    /// </summary>
    private static readonly HashSet<string> SupportedExtensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ".pdf", ".svg",
        ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tiff", ".tif", ".webp", ".ico", ".xpm",
    };

    private List<string> _files = new();
    /// <summary>
    /// While this is -1, Current returns null and CurrentIndex returns 0.
    /// </summary>
    private int _index = -1;

    public static bool IsSupported(string path)
    {
        var ext = Path.GetExtension(path);
        return SupportedExtensions.Contains(ext);
    }

    public bool SetFolder(string folder)
    {
        ScanFolder(folder);
        if (_files.Count == 0) return false;
        _index = 0;
        return true;
    }

    public bool SetFile(string filepath)
    {
        var full = Path.GetFullPath(filepath);
        var dir = Path.GetDirectoryName(full);
        if (dir is null) return false;

        ScanFolder(dir);
        if (_files.Count == 0) return false;

        // IndexOf uses exact, case-sensitive string equality, so a path that differs only in
        // letter case falls back to the first file.
        var idx = _files.IndexOf(full);
        _index = idx >= 0 ? idx : 0;
        return true;
    }

    public bool Next()
    {
        if (!HasNext) return false;
        _index++;
        return true;
    }

    public bool Previous()
    {
        if (!HasPrevious) return false;
        _index--;
        return true;
    }

    /// <summary>Current file path, or null if empty.</summary>
    public string? Current => _index >= 0 && _index < _files.Count ? _files[_index] : null;

    /// <summary>1-based current index for display.</summary>
    public int CurrentIndex => _index + 1;

    /// <summary>Total file count.</summary>
    public int FileCount => _files.Count;

    /// <summary>
    /// The index check is needed because with 2 files and an index of -1, the test -1 &lt; 1 would
    /// otherwise pass.
    /// </summary>
    public bool HasNext => _index >= 0 && _index < _files.Count - 1;
    public bool HasPrevious => _index > 0;

    /// <summary>Remove the current file from the navigator. Keeps current index within bounds.</summary>
    public bool RemoveCurrent()
    {
        if (_index < 0 || _index >= _files.Count) return false;

        _files.RemoveAt(_index);

        if (_files.Count == 0)
        {
            _index = -1;
            // This returns false when the list is left empty, even though a file was removed.
            return false;
        }

        // After the last entry is removed, the index points one past the end: removing index 2 of
        // 3 files leaves 2 files, so the index is clamped to 1.
        if (_index >= _files.Count)
            _index = _files.Count - 1;

        return true;
    }

    private void ScanFolder(string folder)
    {
        _files.Clear();
        _index = -1;

        if (!Directory.Exists(folder)) return;

        try
        {
            foreach (var file in Directory.EnumerateFiles(folder))
            {
                if (IsSupported(file))
                    _files.Add(Path.GetFullPath(file));
            }
        }
        catch (UnauthorizedAccessException) { }
        catch (IOException) { }

        // Sorting uses only file names, ignoring case, so the order does not depend on how the
        // directory is enumerated.
        _files.Sort((a, b) => string.Compare(Path.GetFileName(a), Path.GetFileName(b), StringComparison.OrdinalIgnoreCase));
    }
}
