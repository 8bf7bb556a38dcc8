/*
 * Shows the shell's folder dialog and converts the item list it returns into a path. The initial
 * folder is copied into a heap buffer, which reaches the callback as the dialog's lParam.
 */
using System;
using System.Runtime.InteropServices;

// The folder picker: the shell's folder dialog, opened on an initial folder by
// _SHBrowseForFolderCallbackProc.
internal partial class Module1
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal unsafe delegate int BrowseCallbackProc(HWND__* hwnd, uint uMsg, int lParam, int lpData);

    /// <summary>
    /// Held in a static field so the delegate, whose function pointer the shell calls, is not
    /// collected.
    /// </summary>
    internal static BrowseCallbackProc BrowseForFolderCallbackDelegate;

    // Answers 1 with the chosen folder's path in lpszFolder (MAX_PATH characters), 0 when cancelled.
    internal static unsafe int BrowseForFolder(HWND__* hwndOwner, char* lpszTitle, char* lpszInitialFolder, char* lpszFolder)
    {
        char* initialFolder = null;
        if (lpszInitialFolder != null)
        {
            // The count includes the terminator: "/tmp" gives 5 characters, 10 bytes.
            int length = lstrlenW(lpszInitialFolder) + 1;
            initialFolder = (char*)NewBuffer((uint)(length * 2));
            wcscpy_s(initialFolder, (uint)length, lpszInitialFolder);
        }

        if (BrowseForFolderCallbackDelegate == null)
        {
            BrowseForFolderCallbackDelegate = _SHBrowseForFolderCallbackProc;
        }

        _browseinfoW browseInfo = default;
        browseInfo.hwndOwner = hwndOwner;
        browseInfo.lpszTitle = lpszTitle;
        browseInfo.ulFlags = 1u;
        browseInfo.lpfn = (void*)Marshal.GetFunctionPointerForDelegate(BrowseForFolderCallbackDelegate);
        browseInfo.lParam = (int)initialFolder;
        _ITEMIDLIST* itemList = SHBrowseForFolderW(&browseInfo);
        // SHBrowseForFolderW has returned, so the callback no longer needs the copy.
        DeleteBuffer(initialFolder);
        if (itemList == null)
        {
            return 0;
        }

        SHGetPathFromIDListW(itemList, lpszFolder);
        // Shell item lists are freed with CoTaskMemFree once the path is read.
        CoTaskMemFree(itemList);
        return 1;
    }
}
