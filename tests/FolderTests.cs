/*
 * Drives Module1.BrowseForFolder with an initial folder and no owner window. When that folder
 * exists, the call returns 1 and writes its full path, non-ASCII name included, into the 260-char
 * buffer. When it is missing, the call returns 0 and leaves the buffer as it was.
 */
using System.IO;
using Xunit;

// The folder picker, through the first commit's _SHBrowseForFolderCallbackProc.
public unsafe class FolderTests
{
    [Fact]
    public void PicksTheInitialFolderThroughTheCallback()
    {
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "picked ä")).FullName;
        char* chosen = stackalloc char[260];
        fixed (char* title = "Folder", initial = folder) {
            Assert.Equal(1, Module1.BrowseForFolder(null, title, initial, chosen));
        }
        Assert.Equal(folder, new string(chosen));
        Directory.Delete(folder);
    }

    [Fact]
    public void AnInitialFolderThatDoesNotExistIsCancelled()
    {
        char* chosen = stackalloc char[260];
        chosen[0] = '\0';
        fixed (char* title = "Folder", initial = Path.Combine(Path.GetTempPath(), "no such folder")) {
            Assert.Equal(0, Module1.BrowseForFolder(null, title, initial, chosen));
        }
        Assert.Equal("", new string(chosen));
    }
}
