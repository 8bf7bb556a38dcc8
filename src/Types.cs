/*
 * Declares the shapes of native data that Module1 reaches through pointers. Most are opaque
 * structs whose StructLayout Size alone fixes sizeof, so pointer arithmetic, stackalloc and
 * default values cover the right number of bytes without naming any field. A few Win32 and GDI+
 * structs have real fields in native order, for calls that fill or read them by position. C++
 * standard-library, ATL, GDI+ and CRT types sit in namespaces that match their native names. The
 * only behavior is ModuleUninitializer: its single instance hooks domain unload and process exit
 * when the type is first used, then runs the handlers pushed through AddHandler.
 */
using System;
using System.Runtime.InteropServices;

// The native classes Module1 reads by byte offset (32-bit layouts, 4-byte pointer fields), and the
// Windows types it hands to the host. Types that are only pointed at carry their size alone.

[StructLayout(LayoutKind.Sequential, Size = 32)] internal struct StdCString { }         // +0 wstring, +28 GetBuffer's buffer
/// <summary>
/// The 56 bytes are two 28-byte std.wstring values back to back, which puts the second text at +28.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 56)] internal struct TCsvGridW { }          // +0 display text, +28 actual text
/// <summary>
/// This is the same 16 bytes as std.GridVector, which is also a vector&lt;TCsvGridW&gt;.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct TCsvLineW { }          // vector<TCsvGridW>
/// <summary>
/// The 32 bytes before +32 match StdCString's size, and the two 4-byte positions bring the total to
/// 40.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct CStringLinePicker { }  // +0 text, +32 line start, +36 read position
/// <summary>
/// The whole reader is one 28-byte wstring wide, so a pointer to it can be cast to std.wstring* to
/// reach its text.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct CCsvFileReaderEx { }   // +0 the file's text
/// <summary>
/// Three 4-byte fields make the 12 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct FileObject { }         // +0 handle, +4 open, +8 writing
/// <summary>
/// CharsetUtf8 and CharsetDefault have the same size, 116 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 116)] internal struct CharsetUtf8 { }
[StructLayout(LayoutKind.Sequential, Size = 116)] internal struct CharsetDefault { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct WideToAscii { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct AsciiToWide { }
/// <summary>
/// Input and output are each a 28-byte wstring, so Decoding and Encoding both take 56 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 56)] internal struct Decoding { }           // +0 input, +28 output
[StructLayout(LayoutKind.Sequential, Size = 56)] internal struct Encoding { }           // +0 input, +28 output
/// <summary>
/// Each half is 512 bytes, so the value begins exactly halfway.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1024)] internal struct NAME_VALUE_PAIR { }  // +0 name, +512 value
[StructLayout(LayoutKind.Sequential, Size = 88)] internal struct TypeFactory { }        // +0 card being read, +28 parameters as written, +84 parsed
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct MultiContactVcard { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct MultiContactVcardImpl { }
[StructLayout(LayoutKind.Sequential, Size = 1876)] internal struct vCardImpl { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct vCardItem { }
[StructLayout(LayoutKind.Sequential, Size = 148)] internal struct vCardItemImpl { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct vCardDispName { }
[StructLayout(LayoutKind.Sequential, Size = 376)] internal struct vCardDispNameImpl { }
/// <summary>
/// This has the same 376 bytes as vCardDispNameImpl.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 376)] internal struct vCardAddressImpl { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct vCardOrg { }
[StructLayout(LayoutKind.Sequential, Size = 236)] internal struct vCardOrgImpl { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct vCardPhoto { }
[StructLayout(LayoutKind.Sequential, Size = 192)] internal struct vCardPhotoImpl { }
// +0 its HWND, +4 image path (wchar[258]), +520 zoom (double), +528 the image's size, +536 the client
// area's (tagSIZE each: SetZoom(t, client area, image, zoom)), +544 the loaded GpImage*, +548 left, +552 top,
// +556 width, +560 height of the zoomed image in the client area, +564 the parent's HWND.
[StructLayout(LayoutKind.Sequential, Size = 568)] internal struct ImageDisplayWnd { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct gcroot { }              // gcroot<String^>

/// <summary>
/// Two ints make 8 bytes, so ImageDisplayWnd's image size at +528 and client size at +536 sit back
/// to back.
/// </summary>
internal struct tagSIZE
{
    public int cx;
    public int cy;
}

internal class CFileUtility
{
    /// <summary>
    /// No values are given, so each constant equals its position. ENCODING_UNKNOWN is 0, the value
    /// a zeroed field holds, and ENCODING_EUCJP is 6.
    /// </summary>
    internal enum ENCODING_FORMAT
    {
        ENCODING_UNKNOWN,
        ENCODING_UTF8,
        ENCODING_UTF8N,
        ENCODING_UTF16LE,
        ENCODING_UTF16BE,
        ENCODING_SJIS,
        ENCODING_EUCJP
    }
}

/// <summary>
/// Handles are 4-byte opaque structs used as pointer targets, as in HWND__*, so each handle kind
/// stays its own type while carrying the native value.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HWND__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HDC__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HINSTANCE__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HMENU__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HPALETTE__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HRSRC__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HBITMAP__ { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _GUID { }
/// <summary>
/// _FILETIME is two 32-bit halves, and _SYSTEMTIME is eight 16-bit fields.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _FILETIME { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _SYSTEMTIME { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _EXCEPTION_POINTERS { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct _OVERLAPPED { }
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct _RTL_CRITICAL_SECTION { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct _SECURITY_ATTRIBUTES { }
/// <summary>
/// 3 bytes is a 2-byte count plus one data byte. Real item lists vary in length, so they are only
/// reached by pointer.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 3)] internal struct _ITEMIDLIST { }
[StructLayout(LayoutKind.Sequential, Size = 44)] internal struct _WSANETWORKEVENTS { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _s__ThrowInfo { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct sockaddr { }
[StructLayout(LayoutKind.Sequential, Size = 44)] internal struct tagBITMAPINFO { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct tagRGBQUAD { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct IMalloc { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct IShellFolder { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct IStream { }

/// <summary>
/// right and bottom are edges, not sizes, unlike Gdiplus.Rect's Width and Height.
/// </summary>
internal struct tagRECT
{
    public int left;
    public int top;
    public int right;
    public int bottom;
}

/// <summary>
/// The field order must stay as shown because native code fills the struct by position. With 4-byte
/// pointers it totals 4 + 4 + 16 + 4 + 4 + 32 = 64 bytes.
/// </summary>
internal unsafe struct tagPAINTSTRUCT
{
    public HDC__* hdc;
    public int fErase;
    public tagRECT rcPaint;
    public int fRestore;
    public int fIncUpdate;
    /// <summary>
    /// A fixed buffer keeps the 32 bytes inline in the struct, as the native layout needs, rather
    /// than as a reference to a managed array.
    /// </summary>
    public fixed byte rgbReserved[32];
}

/// <summary>
/// Ten 4-byte fields with 4-byte pointers make 40 bytes, in WNDCLASSW order.
/// </summary>
internal unsafe struct tagWNDCLASSW
{
    public uint style;
    /// <summary>
    /// Holds the window procedure's address untyped.
    /// </summary>
    public void* lpfnWndProc;
    public int cbClsExtra;
    public int cbWndExtra;
    public HINSTANCE__* hInstance;
    public void* hIcon;
    public void* hCursor;
    public void* hbrBackground;
    public char* lpszMenuName;
    public char* lpszClassName;
}

/// <summary>
/// lpfn is the callback the folder dialog calls, and lParam is handed back to it unchanged.
/// pszDisplayName points to a caller-owned buffer.
/// </summary>
internal unsafe struct _browseinfoW
{
    public HWND__* hwndOwner;
    public _ITEMIDLIST* pidlRoot;
    public char* pszDisplayName;
    public char* lpszTitle;
    public uint ulFlags;
    public void* lpfn;
    /// <summary>
    /// lParam is pointer-sized, so it can carry an address.
    /// </summary>
    public nint lParam;
    public int iImage;
}

namespace std
{
    /// <summary>
    /// Both string types take 28 bytes, whatever the character width.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct wstring { }
    [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct @string { }
    /// <summary>
    /// Every vector here is 16 bytes. The separate names only keep pointers to vectors of different
    /// element types from being mixed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct GridVector { }            // vector<TCsvGridW>
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CardVector { }            // vector<vCardImpl*>
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct PairVector { }            // vector<NAME_VALUE_PAIR*>
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct WStringVector { }         // vector<wstring>
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct ItemVector { }            // vector<vCardItemImpl*>
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct AddressVector { }         // vector<vCardAddressImpl*>
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CStringVector { }         // vector<StdCString>
    /// <summary>
    /// Size 1 is the smallest a struct can take, so these only supply distinct pointer types.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct GridAllocator { }          // their allocators
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct CardAllocator { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct PairAllocator { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct WStringAllocator { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct ItemAllocator { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct AddressAllocator { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct CStringAllocator { }
    /// <summary>
    /// Each iterator is one 4-byte pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CStringIterator { }        // iterators of vector<StdCString>
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CStringConstIterator { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _Container_base0 { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _Nonscalar_ptr_iterator_tag { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct exception { }
}

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 40)]
    internal struct CImage
    {
        [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CDCCache { }
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CStringData { }  // manager, length, allocated, references
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CSimpleStringT { }  // its characters
    /// <summary>
    /// Each size is a 4-byte pointer plus an inline buffer of 128 elements: 4 + 128 chars gives
    /// 132, and 4 + 128 two-byte wide chars gives 260.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 132)] internal struct CW2AEX { }         // CW2AEX<128>
    [StructLayout(LayoutKind.Sequential, Size = 260)] internal struct CA2WEX { }         // CA2WEX<128>
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CAtlBaseModule { }

    internal class _ATL_SAFE_ALLOCA_IMPL
    {
        [StructLayout(LayoutKind.Sequential, Size = 4)]
        internal struct CAtlSafeAllocBufferManager
        {
            [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CAtlSafeAllocBufferNode { }
        }
    }
}

namespace Gdiplus
{
    /// <summary>
    /// Only Ok is named, with value 0. A status is checked against Ok, since any other value is an
    /// error code this enum doesn't name.
    /// </summary>
    internal enum Status
    {
        Ok
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct GpImage { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct GpBitmap { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct GpGraphics { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct Graphics { }     // +0 GpGraphics*, +4 last status
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct Image { }       // +4 GpImage*, +8 last status
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct Bitmap { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ColorPalette { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct EncoderParameters { }
    [StructLayout(LayoutKind.Sequential, Size = 76)] internal struct ImageCodecInfo { }

    /// <summary>
    /// X and Y are the corner, and Width and Height are sizes, the same way ImageDisplayWnd stores
    /// the zoomed image's placement.
    /// </summary>
    internal struct Rect
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
    }

    internal unsafe struct BitmapData
    {
        public uint Width;
        public uint Height;
        /// <summary>
        /// Stride is the byte distance from one row's start to the next. GDI+ gives a negative
        /// value for bottom-up rows, so rows are stepped with Stride, not with Width times the
        /// pixel size.
        /// </summary>
        public int Stride;
        public int PixelFormat;
        /// <summary>
        /// Scan0 points at the first row in memory order.
        /// </summary>
        public void* Scan0;
        public nuint Reserved;
    }

    /// <summary>
    /// With 4-byte pointers this is 16 bytes, the same as GdiplusStartupOutput.
    /// </summary>
    internal unsafe struct GdiplusStartupInput
    {
        public uint GdiplusVersion;
        public void* DebugEventCallback;
        public int SuppressBackgroundThread;
        public int SuppressExternalCodecs;
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct GdiplusStartupOutput { }
}

namespace CrtImplementationDetails
{
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct LanguageSupport { }  // +0 gcroot<String^>

    internal class Progress
    {
        /// <summary>
        /// The values are 0, 1 and 2 in the order shown, so a zeroed field reads as Uninitialized.
        /// </summary>
        internal enum State
        {
            Uninitialized,
            Started,
            Completed
        }
    }

    internal class ThisModule
    {
    }

    internal class ModuleLoadException : Exception
    {
        internal ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
            : base(message, innerException)
        {
        }
    }

    // Keeps the module's unload handlers and runs them, last first, when the domain unloads or the
    // process exits.
    internal class ModuleUninitializer
    {
        /// <summary>
        /// A field initializer runs in the type initializer, so the constructor's subscriptions
        /// happen the first time the type is touched. The private constructor makes this the only
        /// instance.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();
        /// <summary>
        /// Enumerating a Stack yields the most recently pushed item first, which gives the reverse
        /// order in which handlers run.
        /// </summary>
        private readonly System.Collections.Generic.Stack<EventHandler> handlers = new System.Collections.Generic.Stack<EventHandler>();

        private ModuleUninitializer()
        {
            // A process exit doesn't raise DomainUnload for the default domain, so ProcessExit
            // covers that case.
            AppDomain.CurrentDomain.DomainUnload += Uninitialize;
            AppDomain.CurrentDomain.ProcessExit += Uninitialize;
        }

        internal void AddHandler(EventHandler handler)
        {
            // Push puts the newest handler on top, so it runs before every handler added earlier.
            handlers.Push(handler);
        }

        private void Uninitialize(object source, EventArgs arguments)
        {
            // The foreach doesn't pop anything, and a handler that throws ends the loop before the
            // handlers beneath it run.
            foreach (EventHandler handler in handlers)
            {
                handler(source, arguments);
            }
        }
    }
}

/// <summary>
/// The values are 0, 1 and 2 in the order shown.
/// </summary>
internal enum __enative_startup_state
{
    __uninitialized,
    __initializing,
    __initialized
}
