/*
 * Opens the folder dialog on /tmp with no owner and prints its 1 or 0 and the path put in a
 * 260-character buffer.
 */
using System;

internal static partial class Program
{
    private static unsafe void Folder()
    {
        char* chosen = stackalloc char[260];
        fixed (char* title = "Choose a folder", initial = "/tmp")
        {
            int result = Module1.BrowseForFolder(null, title, initial, chosen);
            Console.WriteLine("folder picked from /tmp: " + result + ", " + new string(chosen));
        }
    }
}
