/*
 * Tests check how FileNavigator lists the supported files of a folder, chooses the current one,
 * steps through the list and removes entries. Each test writes empty files into its own temporary
 * folder and checks the results through the navigator's properties. Dispose deletes that folder
 * and everything in it.
 */
using System;
using System.IO;
using TheSwiper.Services;
using Xunit;

namespace TheSwiper.Tests;

/// <summary>
/// Opening a file or folder, stepping through it and deleting, on files made in a temporary folder.
/// </summary>
public sealed class FileNavigatorTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh folder and navigator.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("swiper-").FullName;
    private readonly FileNavigator _navigator = new FileNavigator();

    public void Dispose() => Directory.Delete(_folder, true);

    /// <summary>
    /// Only the file names matter, so the files are left empty. The folder is returned so that the
    /// call can sit inside SetFolder or SetFile.
    /// </summary>
    private string MakeFiles(params string[] names)
    {
        foreach (var name in names)
            File.WriteAllText(Path.Combine(_folder, name), string.Empty);
        return _folder;
    }

    /// <summary>
    /// Gives null when the navigator has no current file, so the tests can assert an empty state.
    /// </summary>
    private string? CurrentName => _navigator.Current is { } path ? Path.GetFileName(path) : null;

    [Fact]
    public void OpenFolder_ListsSupportedFilesSortedIgnoringCase()
    {
        // The tests expect "notes.txt" and the extensionless "d" to be left out. Sorting ignores
        // case, so "B.PNG" falls between "a.pdf" and "c.svg".
        MakeFiles("c.svg", "notes.txt", "B.PNG", "a.pdf", "d");

        Assert.True(_navigator.SetFolder(_folder));
        Assert.Equal(3, _navigator.FileCount);
        Assert.Equal("a.pdf", CurrentName);
        Assert.True(_navigator.Next());
        Assert.Equal("B.PNG", CurrentName);
        Assert.True(_navigator.Next());
        Assert.Equal("c.svg", CurrentName);
    }

    [Fact]
    public void OpenFolder_MissingOrWithoutSupportedFiles_GivesFalse()
    {
        MakeFiles("notes.txt");

        Assert.False(_navigator.SetFolder(Path.Combine(_folder, "missing")));
        Assert.False(_navigator.SetFolder(_folder));
        Assert.Null(_navigator.Current);
    }

    [Fact]
    public void OpenFile_ListsWholeFolderWithThatFileCurrent()
    {
        MakeFiles("a.png", "b.jpg", "c.gif");

        Assert.True(_navigator.SetFile(Path.Combine(_folder, "b.jpg")));
        Assert.Equal("b.jpg", CurrentName);
        // CurrentIndex counts from 1, so "b.jpg", the second of three files, gives 2.
        Assert.Equal(2, _navigator.CurrentIndex);
        Assert.Equal(3, _navigator.FileCount);
    }

    [Fact]
    public void OpenFile_OfUnsupportedType_StartsAtFirstFile()
    {
        MakeFiles("a.png", "b.jpg", "notes.txt");

        Assert.True(_navigator.SetFile(Path.Combine(_folder, "notes.txt")));
        Assert.Equal("a.png", CurrentName);
        Assert.Equal(1, _navigator.CurrentIndex);
    }

    [Fact]
    public void PreviousAndNext_MoveOneFileAndStopAtEitherEnd()
    {
        _navigator.SetFolder(MakeFiles("a.png", "b.png"));

        Assert.False(_navigator.Previous());
        Assert.Equal("a.png", CurrentName);
        Assert.True(_navigator.Next());
        Assert.Equal("b.png", CurrentName);
        Assert.False(_navigator.Next());
        Assert.Equal("b.png", CurrentName);
        Assert.True(_navigator.Previous());
        Assert.Equal("a.png", CurrentName);
    }

    [Fact]
    public void RemoveCurrent_ShowsFollowingFileThenStepsBackThenEmpties()
    {
        // Starting on c (third of four), removing it shows the following file, d. Removing d, the
        // last file, steps back to b. Removing b leaves a, and removing a gives false and an empty
        // list.
        _navigator.SetFile(Path.Combine(MakeFiles("a.png", "b.png", "c.png", "d.png"), "c.png"));

        Assert.True(_navigator.RemoveCurrent());
        Assert.Equal("d.png", CurrentName);
        Assert.True(_navigator.RemoveCurrent());
        Assert.Equal("b.png", CurrentName);
        Assert.True(_navigator.RemoveCurrent());
        Assert.Equal("a.png", CurrentName);
        Assert.False(_navigator.RemoveCurrent());
        Assert.Null(_navigator.Current);
        Assert.Equal(0, _navigator.FileCount);
    }
}
