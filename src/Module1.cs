/*
 * Helper layer for a mixed managed and native module: P/Invoke declarations, accessors that read
 * native objects through fixed byte offsets, and the runtime's own startup, unload and exit-list
 * code. Native wide strings are 28-byte objects: a 16-byte inline buffer, size at offset 16 and
 * capacity at offset 20, with the text on the heap once capacity reaches 8 (16 for narrow
 * strings). Vectors keep first, last and end-of-storage pointers at offsets 0, 4 and 8. The CSV,
 * vCard, text-encoding, ATL buffer, GDI+ and image-window helpers all build on these layouts and
 * share the static csvLine. The startup code shares the lock, reference count and exit-list
 * statics, and InitializeLock must have created the lock object before _atexit_helper can register
 * anything.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;
using System.Diagnostics;
internal partial class Module1
{
    /// <summary>
    /// DomainUnload swaps this to 1 with Interlocked.Exchange and goes on only if it was 0, so the
    /// unload work runs at most once until ResetUninitialized clears it.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitialized;
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State vtablesInitState;
    [FixedAddressValueType]
    internal static bool isDefaultDomain;
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State nativeInitState;
    /// <summary>
    /// DomainUnload does nothing while this is 0; ResetInitialized puts it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int initialized;
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State perProcessInitState;
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State perAppDomainInitState;
    /// <summary>
    /// Capacity of the per-appdomain exit list, counted in 4-byte entries rather than bytes.
    /// _initatexit_app_domain sets 32 to match its 128-byte block, and _atexit_helper raises it in
    /// step with each reallocation.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    /// <summary>
    /// Start of the per-appdomain exit list, stored only in encoded form. It must go through
    /// DecodePointer before use and EncodePointer before it is stored back, as _atexit_helper does.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* __onexitbegin_app_domain;
    /// <summary>
    /// One past the last registered entry, also encoded. Begin equal to end means the list holds no
    /// callbacks.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* __onexitend_app_domain;
    /// <summary>
    /// Pointer form of a GCHandle that refers to the lock object. GetLockHandle turns it back into
    /// a handle, null means no handle is stored, and AddLockRef nulls it before making a fresh lock
    /// object.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* lockHandle;
    /// <summary>
    /// Counts AddLockRef calls not yet matched by ReleaseLockRef. It is reset to 0 whenever a new
    /// lock object is created, and falling back to 0 frees the object.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockRefCount;

    /// <summary>
    /// Reverses EncodePointer. _atexit_helper applies the pair so the exit-list bounds are never
    /// kept as plain addresses in the statics.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* DecodePointer(void* Ptr);
    [DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encoded_null();
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern unsafe void* EncodePointer(void* Ptr);
    [DllImport("kernel32.dll", EntryPoint = "AddDllDirectory", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void AddDllDirectory(sbyte* p0);
    [DllImport("kernel32.dll", EntryPoint = "RemoveDllDirectory", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void RemoveDllDirectory(sbyte* p0);
    [DllImport("kernel32.dll", EntryPoint = "__CxxUnregisterExceptionObject", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);
    [DllImport("kernel32.dll", EntryPoint = "__CxxQueryExceptionSize", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();
    [DllImport("kernel32.dll", EntryPoint = "__CxxDetectRethrow", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "__CxxRegisterExceptionObject", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);
    [DllImport("kernel32.dll", EntryPoint = "__CxxExceptionFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);
    [DllImport("kernel32.dll", EntryPoint = "??2@YAPAXI@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(uint p0);
    [DllImport("kernel32.dll", EntryPoint = "??0exception@std@@QAE@ABV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.exception* ExceptionConstruct(std.exception* p0, std.exception* p1);
    [DllImport("kernel32.dll", EntryPoint = "_CxxThrowException", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);
    [DllImport("kernel32.dll", EntryPoint = "memmove", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);
    [DllImport("kernel32.dll", EntryPoint = "??3@YAXPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteBuffer(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "??3@YAXPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "??1exception@std@@QAE@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ExceptionDestruct(std.exception* p0);
    [DllImport("kernel32.dll", EntryPoint = "??0exception@std@@QAE@QBD@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.exception* ExceptionConstruct(std.exception* p0, sbyte** p1);
    [DllImport("kernel32.dll", EntryPoint = "??1_Container_base0@std@@QAE@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ContainerBaseDestruct(std._Container_base0* p0);
    [DllImport("kernel32.dll", EntryPoint = "wcscpy_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int wcscpy_s(char* p0, uint p1, char* p2);
    [DllImport("kernel32.dll", EntryPoint = "MultiByteToWideChar", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);
    [DllImport("kernel32.dll", EntryPoint = "ReadFile", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ReadFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);
    [DllImport("kernel32.dll", EntryPoint = "GetFileSize", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint GetFileSize(void* p0, uint* p1);
    [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int CloseHandle(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "FlushFileBuffers", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FlushFileBuffers(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "CreateFileW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* CreateFileW(char* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);
    [DllImport("kernel32.dll", EntryPoint = "??2@YAPAXI@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* NewBuffer(uint p0);
    [DllImport("kernel32.dll", EntryPoint = "htons", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ushort htons(ushort p0);
    [DllImport("kernel32.dll", EntryPoint = "WideCharToMultiByte", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);
    [DllImport("kernel32.dll", EntryPoint = "_wcsicmp", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int _wcsicmp(char* p0, char* p1);
    [DllImport("kernel32.dll", EntryPoint = "_wcslwr", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* _wcslwr(char* p0);
    [DllImport("kernel32.dll", EntryPoint = "_wcsdup", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* _wcsdup(char* p0);
    [DllImport("kernel32.dll", EntryPoint = "free", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void free(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "isxdigit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int isxdigit(int p0);
    [DllImport("kernel32.dll", EntryPoint = "lstrlenA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int lstrlenA(sbyte* p0);
    [DllImport("kernel32.dll", EntryPoint = "lstrlenW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int lstrlenW(char* p0);
    [DllImport("kernel32.dll", EntryPoint = "InterlockedDecrement", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int InterlockedDecrement(int* p0);
    [DllImport("kernel32.dll", EntryPoint = "InterlockedIncrement", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int InterlockedIncrement(int* p0);
    [DllImport("kernel32.dll", EntryPoint = "DeleteCriticalSection", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);
    [DllImport("kernel32.dll", EntryPoint = "memcpy_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int memcpy_s(void* p0, uint p1, void* p2, uint p3);
    [DllImport("kernel32.dll", EntryPoint = "calloc", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* calloc(uint p0, uint p1);
    [DllImport("kernel32.dll", EntryPoint = "_recalloc", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _recalloc(void* p0, uint p1, uint p2);
    [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WriteFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);
    [DllImport("kernel32.dll", EntryPoint = "GetLastError", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetLastError();
    [DllImport("kernel32.dll", EntryPoint = "wcsicmp", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int wcsicmp(char* p0, char* p1);
    [DllImport("kernel32.dll", EntryPoint = "GlobalUnlock", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GlobalUnlock(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "GlobalLock", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* GlobalLock(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "GetObjectW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetObjectW(void* p0, int p1, void* p2);
    [DllImport("kernel32.dll", EntryPoint = "SetDIBColorTable", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint SetDIBColorTable(HDC__* p0, uint p1, uint p2, tagRGBQUAD* p3);
    [DllImport("kernel32.dll", EntryPoint = "PathFindExtensionW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* PathFindExtensionW(char* p0);
    [DllImport("kernel32.dll", EntryPoint = "SelectObject", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* SelectObject(HDC__* p0, void* p1);
    [DllImport("kernel32.dll", EntryPoint = "DeleteObject", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int DeleteObject(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "CreateDIBSection", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HBITMAP__* CreateDIBSection(HDC__* p0, tagBITMAPINFO* p1, uint p2, void** p3, void* p4, uint p5);
    [DllImport("kernel32.dll", EntryPoint = "CreateCompatibleDC", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HDC__* CreateCompatibleDC(HDC__* p0);
    [DllImport("kernel32.dll", EntryPoint = "DeleteDC", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int DeleteDC(HDC__* p0);
    [DllImport("kernel32.dll", EntryPoint = "GdiplusShutdown", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void GdiplusShutdown(uint p0);
    [DllImport("kernel32.dll", EntryPoint = "GdiplusStartup", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdiplusStartup(uint* p0, Gdiplus.GdiplusStartupInput* p1, Gdiplus.GdiplusStartupOutput* p2);
    [DllImport("kernel32.dll", EntryPoint = "GdipGetImageEncoders", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipGetImageEncoders(uint p0, uint p1, Gdiplus.ImageCodecInfo* p2);
    [DllImport("kernel32.dll", EntryPoint = "GdipGetImageEncodersSize", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipGetImageEncodersSize(uint* p0, uint* p1);
    [DllImport("kernel32.dll", EntryPoint = "GdipBitmapUnlockBits", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipBitmapUnlockBits(Gdiplus.GpBitmap* p0, Gdiplus.BitmapData* p1);
    [DllImport("kernel32.dll", EntryPoint = "GdipBitmapLockBits", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipBitmapLockBits(Gdiplus.GpBitmap* p0, Gdiplus.Rect* p1, uint p2, int p3, Gdiplus.BitmapData* p4);
    [DllImport("kernel32.dll", EntryPoint = "GdipCreateBitmapFromHBITMAP", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipCreateBitmapFromHBITMAP(HBITMAP__* p0, HPALETTE__* p1, Gdiplus.GpBitmap** p2);
    [DllImport("kernel32.dll", EntryPoint = "GdipCreateBitmapFromScan0", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipCreateBitmapFromScan0(int p0, int p1, int p2, int p3, byte* p4, Gdiplus.GpBitmap** p5);
    [DllImport("kernel32.dll", EntryPoint = "GdipCreateBitmapFromStream", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipCreateBitmapFromStream(IStream* p0, Gdiplus.GpBitmap** p1);
    [DllImport("kernel32.dll", EntryPoint = "GdipGetImagePalette", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipGetImagePalette(Gdiplus.GpImage* p0, Gdiplus.ColorPalette* p1, int p2);
    [DllImport("kernel32.dll", EntryPoint = "GdipGetImagePaletteSize", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipGetImagePaletteSize(Gdiplus.GpImage* p0, int* p1);
    [DllImport("kernel32.dll", EntryPoint = "GdipGetImagePixelFormat", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipGetImagePixelFormat(Gdiplus.GpImage* p0, int* p1);
    [DllImport("kernel32.dll", EntryPoint = "GdipGetImageHeight", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipGetImageHeight(Gdiplus.GpImage* p0, uint* p1);
    [DllImport("kernel32.dll", EntryPoint = "GdipGetImageWidth", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipGetImageWidth(Gdiplus.GpImage* p0, uint* p1);
    [DllImport("kernel32.dll", EntryPoint = "GdipSaveImageToFile", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipSaveImageToFile(Gdiplus.GpImage* p0, char* p1, _GUID* p2, Gdiplus.EncoderParameters* p3);
    [DllImport("kernel32.dll", EntryPoint = "GdipCloneImage", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipCloneImage(Gdiplus.GpImage* p0, Gdiplus.GpImage** p1);
    [DllImport("kernel32.dll", EntryPoint = "GdipDrawImageI", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipDrawImageI(Gdiplus.GpGraphics* p0, Gdiplus.GpImage* p1, int p2, int p3);
    [DllImport("kernel32.dll", EntryPoint = "GdipDeleteGraphics", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipDeleteGraphics(Gdiplus.GpGraphics* p0);
    [DllImport("kernel32.dll", EntryPoint = "GdipGetImageGraphicsContext", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipGetImageGraphicsContext(Gdiplus.GpImage* p0, Gdiplus.GpGraphics** p1);
    [DllImport("kernel32.dll", EntryPoint = "GdipDisposeImage", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipDisposeImage(Gdiplus.GpImage* p0);
    [DllImport("kernel32.dll", EntryPoint = "GdipAlloc", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* GdipAlloc(uint p0);
    [DllImport("kernel32.dll", EntryPoint = "GdipFree", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GdipFree(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "wcscspn", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint wcscspn(char* p0, char* p1);
    [DllImport("kernel32.dll", EntryPoint = "wcsspn", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint wcsspn(char* p0, char* p1);
    [DllImport("kernel32.dll", EntryPoint = "CreateStreamOnHGlobal", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int CreateStreamOnHGlobal(void* p0, int p1, IStream** p2);
    [DllImport("kernel32.dll", EntryPoint = "GetModuleFileNameW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint GetModuleFileNameW(HINSTANCE__* p0, char* p1, uint p2);
    [DllImport("kernel32.dll", EntryPoint = "DeleteFileW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int DeleteFileW(char* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HINSTANCE__* AssignModuleInstance(ATL.CAtlBaseModule* p0, int p1);
    [DllImport("kernel32.dll", EntryPoint = "FindResourceExW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HRSRC__* FindResourceExW(HINSTANCE__* p0, char* p1, char* p2, ushort p3);
    [DllImport("kernel32.dll", EntryPoint = "FindResourceW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HRSRC__* FindResourceW(HINSTANCE__* p0, char* p1, char* p2);
    [DllImport("kernel32.dll", EntryPoint = "SizeofResource", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint SizeofResource(HINSTANCE__* p0, HRSRC__* p1);
    [DllImport("kernel32.dll", EntryPoint = "LockResource", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* LockResource(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "LoadResource", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* LoadResource(HINSTANCE__* p0, HRSRC__* p1);
    [DllImport("kernel32.dll", EntryPoint = "LeaveCriticalSection", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);
    [DllImport("kernel32.dll", EntryPoint = "EnterCriticalSection", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);
    [DllImport("kernel32.dll", EntryPoint = "memmove_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int memmove_s(void* p0, uint p1, void* p2, uint p3);
    [DllImport("kernel32.dll", EntryPoint = "InterlockedExchange", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int InterlockedExchange(int* p0, int p1);
    [DllImport("kernel32.dll", EntryPoint = "_resetstkoflw", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int _resetstkoflw();
    [DllImport("kernel32.dll", EntryPoint = "GlobalFree", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* GlobalFree(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "GlobalAlloc", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* GlobalAlloc(uint p0, uint p1);
    [DllImport("kernel32.dll", EntryPoint = "malloc", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* malloc(uint p0);
    [DllImport("kernel32.dll", EntryPoint = "wmemcpy_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int wmemcpy_s(char* p0, uint p1, char* p2, uint p3);
    [DllImport("kernel32.dll", EntryPoint = "_wtoi", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int _wtoi(char* p0);
    [DllImport("kernel32.dll", EntryPoint = "LocalFileTimeToFileTime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int LocalFileTimeToFileTime(_FILETIME* p0, _FILETIME* p1);
    [DllImport("kernel32.dll", EntryPoint = "FileTimeToSystemTime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FileTimeToSystemTime(_FILETIME* p0, _SYSTEMTIME* p1);
    [DllImport("kernel32.dll", EntryPoint = "FileTimeToLocalFileTime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FileTimeToLocalFileTime(_FILETIME* p0, _FILETIME* p1);
    [DllImport("kernel32.dll", EntryPoint = "SystemTimeToFileTime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SystemTimeToFileTime(_SYSTEMTIME* p0, _FILETIME* p1);
    [DllImport("kernel32.dll", EntryPoint = "ReleaseDC", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ReleaseDC(HWND__* p0, HDC__* p1);
    [DllImport("kernel32.dll", EntryPoint = "CreateCompatibleBitmap", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HBITMAP__* CreateCompatibleBitmap(HDC__* p0, int p1, int p2);
    [DllImport("kernel32.dll", EntryPoint = "GetDC", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HDC__* GetDC(HWND__* p0);
    [DllImport("kernel32.dll", EntryPoint = "EndPaint", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int EndPaint(HWND__* p0, tagPAINTSTRUCT* p1);
    [DllImport("kernel32.dll", EntryPoint = "BeginPaint", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HDC__* BeginPaint(HWND__* p0, tagPAINTSTRUCT* p1);
    [DllImport("kernel32.dll", EntryPoint = "SetFocus", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HWND__* SetFocus(HWND__* p0);
    [DllImport("kernel32.dll", EntryPoint = "GetClientRect", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetClientRect(HWND__* p0, tagRECT* p1);
    [DllImport("kernel32.dll", EntryPoint = "InvalidateRect", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int InvalidateRect(HWND__* p0, tagRECT* p1, int p2);
    [DllImport("kernel32.dll", EntryPoint = "DestroyWindow", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int DestroyWindow(HWND__* p0);
    [DllImport("kernel32.dll", EntryPoint = "PostMessageW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int PostMessageW(HWND__* p0, uint p1, uint p2, int p3);
    [DllImport("kernel32.dll", EntryPoint = "ShowWindow", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ShowWindow(HWND__* p0, int p1);
    [DllImport("kernel32.dll", EntryPoint = "CreateWindowExW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HWND__* CreateWindowExW(uint p0, char* p1, char* p2, uint p3, int p4, int p5, int p6, int p7, HWND__* p8, HMENU__* p9, HINSTANCE__* p10, void* p11);
    [DllImport("kernel32.dll", EntryPoint = "RegisterClassW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ushort RegisterClassW(tagWNDCLASSW* p0);
    [DllImport("kernel32.dll", EntryPoint = "GetStockObject", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* GetStockObject(int p0);
    [DllImport("kernel32.dll", EntryPoint = "GetModuleHandleW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HINSTANCE__* GetModuleHandleW(char* p0);
    [DllImport("kernel32.dll", EntryPoint = "DefWindowProcW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int DefWindowProcW(HWND__* p0, uint p1, uint p2, int p3);
    [DllImport("kernel32.dll", EntryPoint = "GetWindowLongW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetWindowLongW(HWND__* p0, int p1);
    [DllImport("kernel32.dll", EntryPoint = "SetWindowLongW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SetWindowLongW(HWND__* p0, int p1, int p2);
    [DllImport("kernel32.dll", EntryPoint = "GdipLoadImageFromFile", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipLoadImageFromFile(char* p0, Gdiplus.GpImage** p1);
    [DllImport("kernel32.dll", EntryPoint = "GdipLoadImageFromFileICM", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipLoadImageFromFileICM(char* p0, Gdiplus.GpImage** p1);
    [DllImport("kernel32.dll", EntryPoint = "GdipCreateFromHDC", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Gdiplus.Status GdipCreateFromHDC(HDC__* p0, Gdiplus.GpGraphics** p1);
    [DllImport("kernel32.dll", EntryPoint = "CoUninitialize", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void CoUninitialize();
    [DllImport("kernel32.dll", EntryPoint = "SHOpenFolderAndSelectItems", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SHOpenFolderAndSelectItems(_ITEMIDLIST* p0, uint p1, _ITEMIDLIST** p2, uint p3);
    [DllImport("kernel32.dll", EntryPoint = "CoInitialize", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int CoInitialize(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "SHGetDesktopFolder", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SHGetDesktopFolder(IShellFolder** p0);
    [DllImport("kernel32.dll", EntryPoint = "GetTickCount", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetTickCount();
    [DllImport("kernel32.dll", EntryPoint = "send", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int send(uint p0, sbyte* p1, int p2, int p3);
    [DllImport("kernel32.dll", EntryPoint = "recv", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int recv(uint p0, sbyte* p1, int p2, int p3);
    [DllImport("kernel32.dll", EntryPoint = "WSAGetLastError", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int WSAGetLastError();
    [DllImport("kernel32.dll", EntryPoint = "WSAEnumNetworkEvents", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WSAEnumNetworkEvents(uint p0, void* p1, _WSANETWORKEVENTS* p2);
    [DllImport("kernel32.dll", EntryPoint = "WSAWaitForMultipleEvents", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint WSAWaitForMultipleEvents(uint p0, void** p1, int p2, uint p3, int p4);
    [DllImport("kernel32.dll", EntryPoint = "WSAEventSelect", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WSAEventSelect(uint p0, void* p1, int p2);
    [DllImport("kernel32.dll", EntryPoint = "CreateEventW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* CreateEventW(_SECURITY_ATTRIBUTES* p0, int p1, int p2, char* p3);
    [DllImport("kernel32.dll", EntryPoint = "setsockopt", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int setsockopt(uint p0, int p1, int p2, sbyte* p3, int p4);
    [DllImport("kernel32.dll", EntryPoint = "connect", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int connect(uint p0, sockaddr* p1, int p2);
    [DllImport("kernel32.dll", EntryPoint = "inet_addr", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint inet_addr(sbyte* p0);
    [DllImport("kernel32.dll", EntryPoint = "socket", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint socket(int p0, int p1, int p2);
    [DllImport("kernel32.dll", EntryPoint = "closesocket", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int closesocket(uint p0);
    [DllImport("kernel32.dll", EntryPoint = "WSASetEvent", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WSASetEvent(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "WSACreateEvent", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* WSACreateEvent();
    [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* LocalFree(void* p0);
    [DllImport("kernel32.dll", EntryPoint = "SHGetPathFromIDListW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SHGetPathFromIDListW(_ITEMIDLIST* p0, char* p1);
    [DllImport("kernel32.dll", EntryPoint = "SHBrowseForFolderW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _ITEMIDLIST* SHBrowseForFolderW(_browseinfoW* p0);
    [DllImport("kernel32.dll", EntryPoint = "SHGetSpecialFolderLocation", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SHGetSpecialFolderLocation(HWND__* p0, int p1, _ITEMIDLIST** p2);
    [DllImport("kernel32.dll", EntryPoint = "SHGetMalloc", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SHGetMalloc(IMalloc** p0);
    [DllImport("kernel32.dll", EntryPoint = "SendMessageW", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SendMessageW(HWND__* p0, uint p1, uint p2, int p3);
    [DllImport("kernel32.dll", EntryPoint = "CoTaskMemFree", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void CoTaskMemFree(void* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();
    [DllImport("kernel32.dll", EntryPoint = "_amsg_exit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _amsg_exit(int p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();
    [DllImport("kernel32.dll", EntryPoint = "Sleep", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);
    [DllImport("kernel32.dll", EntryPoint = "_cexit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();
    [DllImport("kernel32.dll", EntryPoint = "__FrameUnwindFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);
    [DllImport("kernel32.dll", EntryPoint = "terminate", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    /// <summary>
    /// Moves _Count wide characters; the count is doubled because each char is 2 bytes, so 5 chars
    /// move 10 bytes. memmove tolerates overlapping source and destination.
    /// </summary>
    internal static unsafe char* CharTraitsMove(char* _First1, char* _First2, uint _Count)
    {
        return (char*)memmove(_First1, _First2, _Count << 1);
    }

    /// <summary>
    /// Copy-constructs a wide string. The fields are first set to the empty inline state (capacity
    /// 7, size 0, leading terminator) so AssignWString sees a valid object, and then _Right is
    /// assigned from offset 0 with count uint.MaxValue.
    /// </summary>
    [SpecialName]
    internal static unsafe std.wstring* ConstructWString(std.wstring* t, std.wstring* _Right)
    {
        *(int*)((nint)((void*)t) + 20) = 7;
        *(int*)((nint)((void*)t) + 16) = 0;
        *(short*)t = 0;
        AssignWString(t, _Right, 0u, uint.MaxValue);
        return t;
    }

    /// <summary>
    /// Builds a wide string from a null-terminated pointer. The object starts in the empty inline
    /// state, the length is found by scanning for the first zero char, and the text is assigned
    /// with that exact length.
    /// </summary>
    internal static unsafe std.wstring* ConstructWString(std.wstring* t, char* _Ptr)
    {
        *(int*)((nint)((void*)t) + 20) = 7;
        *(int*)((nint)((void*)t) + 16) = 0;
        *(short*)t = 0;
        char* end = _Ptr;
        if (*(ushort*)_Ptr != 0)
        {
            do
            {
                end++;
            }
            while (*(ushort*)end != 0);
        }

        // The byte distance between end and start is halved to give chars: for "abc" the
        // terminator sits 6 bytes past the start, so the length is 3. An empty input gives 0.
        uint length = (uint)((int)((nint)((void*)end) - (nint)((void*)_Ptr)) >> 1);
        AssignWString(t, _Ptr, length);
        return t;
    }

    /// <summary>
    /// Frees the heap buffer only when capacity is at least 8, because capacities up to 7 mean the
    /// text lives in the inline buffer. It then restores the empty inline state, so a second call
    /// finds capacity 7 and frees nothing.
    /// </summary>
    internal static unsafe void ResetWString(std.wstring* t)
    {
        if ((*(uint*)((nint)((void*)t) + 20)) >= 8)
        {
            delete((void*)(*(int*)t));
        }

        *(int*)((nint)((void*)t) + 20) = 7;
        *(int*)((nint)((void*)t) + 16) = 0;
        *(short*)t = 0;
    }

    /// <summary>
    /// Measures the null-terminated input the same way as the constructor, then hands the exact
    /// char count to the length-based assign overload.
    /// </summary>
    internal static unsafe std.wstring* AssignWString(std.wstring* t, char* _Ptr)
    {
        char* end = _Ptr;
        if (*(ushort*)_Ptr != 0)
        {
            do
            {
                end++;
            }
            while (*(ushort*)end != 0);
        }

        uint length = (uint)((int)((nint)((void*)end) - (nint)((void*)_Ptr)) >> 1);
        return AssignWString(t, _Ptr, length);
    }

    /// <summary>
    /// Appends a null-terminated wide string. Its length is measured by scanning for the
    /// terminator, and the count-based AppendWString does the copy.
    /// </summary>
    internal static unsafe std.wstring* AppendChars(std.wstring* t, char* _Ptr)
    {
        char* end = _Ptr;
        if (*(ushort*)_Ptr != 0)
        {
            do
            {
                end++;
            }
            while (*(ushort*)end != 0);
        }

        uint length = (uint)((int)((nint)((void*)end) - (nint)((void*)_Ptr)) >> 1);
        return AppendWString(t, _Ptr, length);
    }

    /// <summary>
    /// Move-assigns _Right into t. Self-assignment returns t unchanged; otherwise t's buffer is
    /// released and t is reset to empty before it takes over _Right's contents.
    /// </summary>
    internal static unsafe std.wstring* MoveAssignWString(std.wstring* t, std.wstring* _Right)
    {
        if ((nint)t != (nint)_Right)
        {
            if ((*(uint*)((nint)((void*)t) + 20)) >= 8)
            {
                delete((void*)(*(int*)t));
            }

            *(int*)((nint)((void*)t) + 20) = 7;
            *(int*)((nint)((void*)t) + 16) = 0;
            *(short*)t = 0;
            // For an inline source the text is copied together with its terminator, size*2+2
            // bytes: a 3-char string copies 8 bytes. A heap source instead hands its pointer over
            // and has its own pointer zeroed, so the buffer has exactly one owner.
            if ((*(uint*)((nint)((void*)_Right) + 20)) < 8)
            {
                memmove(t, _Right, (uint)((*(int*)((nint)((void*)_Right) + 16) * 2) + 2));
            }
            else
            {
                *(int*)t = *(int*)_Right;
                *(int*)_Right = 0;
            }

            *(int*)((nint)((void*)t) + 16) = *(int*)((nint)((void*)_Right) + 16);
            *(int*)((nint)((void*)t) + 20) = *(int*)((nint)((void*)_Right) + 20);
            *(int*)((nint)((void*)_Right) + 16) = 0;
            *(int*)((nint)((void*)_Right) + 20) = 0;
        }

        return t;
    }

    /// <summary>
    /// Writes _Count copies of _Ch starting at _Off into whichever buffer is active. It neither
    /// checks bounds nor updates the size, so the caller must have sized the string first. A count
    /// of 1 takes the single-store shortcut, and a count of 0 writes nothing.
    /// </summary>
    internal static unsafe void FillWString(std.wstring* t, uint _Off, uint _Count, [MarshalAs(UnmanagedType.U2)] char _Ch)
    {
        if (_Count == 1)
        {
            char* data = ((*(uint*)((nint)((void*)t) + 20)) >= 8) ? ((char**)t)[0] : ((char*)t);
            data[_Off] = _Ch;
            return;
        }

        char* buffer = ((*(uint*)((nint)((void*)t) + 20)) >= 8) ? ((char**)t)[0] : ((char*)t);
        uint remaining = _Count;
        char* destination = buffer + _Off;
        if (_Count > 0)
        {
            do
            {
                *destination = _Ch;
                destination++;
                remaining--;
            }
            while (remaining > 0);
        }
    }

    /// <summary>
    /// Stores the new size and writes a terminator right after it. Nothing here checks capacity, so
    /// _Newsize must not exceed the current capacity.
    /// </summary>
    internal static unsafe void SetWStringSize(std.wstring* t, uint _Newsize)
    {
        *(int*)((nint)((void*)t) + 16) = (int)_Newsize;
        char* data = ((*(uint*)((nint)((void*)t) + 20)) >= 8) ? ((char**)t)[0] : ((char*)t);
        *(short*)(data + _Newsize) = 0;
    }

    /// <summary>
    /// Reports whether _Ptr points into the used part of the string, the half-open range [data,
    /// data+size). With data at 1000 and size 4, address 1006 is inside and 1008 is not; null is
    /// never inside. This lets callers detect an argument that aliases the string's own text.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool WStringInside(std.wstring* t, char* _Ptr)
    {
        if (_Ptr != null)
        {
            uint capacity = (uint)(*(int*)((nint)((void*)t) + 20));
            char* begin = (capacity >= 8) ? ((char**)t)[0] : ((char*)t);
            if ((nuint)_Ptr >= (nuint)begin)
            {
                char* data = (capacity >= 8) ? ((char**)t)[0] : ((char*)t);
                if ((nuint)(data + *(int*)((nint)((void*)t) + 16)) > (nuint)_Ptr)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Loads the whole file at szFilePath into the wide string at the start of the reader object,
    /// turning ReadTextFile's non-zero result into 1 and anything else into 0.
    /// </summary>
    internal static unsafe int CsvReaderOpen(CCsvFileReaderEx* t, char* szFilePath)
    {
        return (ReadTextFile(szFilePath, (std.wstring*)t) != 0) ? 1 : 0;
    }

    /// <summary>
    /// Copies the wide text with the whole-string assign, then copies the 4-byte field at offset 28
    /// as well.
    /// </summary>
    internal static unsafe StdCString* CStringAssign(StdCString* t, StdCString* x)
    {
        AssignWString((std.wstring*)t, (std.wstring*)x, 0u, uint.MaxValue);
        *(int*)((nint)((void*)t) + 28) = *(int*)((nint)((void*)x) + 28);
        return t;
    }

    /// <summary>
    /// Appends all of _Right to t, from offset 0 with count uint.MaxValue.
    /// </summary>
    internal static unsafe std.wstring* OperatorPlusAssign(std.wstring* t, std.wstring* _Right)
    {
        return AppendWString(t, _Right, 0u, uint.MaxValue);
    }

    /// <summary>
    /// Compares up to _Count chars and returns 0 when all match. Otherwise it returns 1 or -1 from
    /// the unsigned values of the first differing chars: "abc" against "abd" with count 3 stops at
    /// 'c' (99) versus 'd' (100) and gives -1. A count of 0 gives 0.
    /// </summary>
    internal static unsafe int CharTraitsCompare(char* _First1, char* _First2, uint _Count)
    {
        uint remaining = _Count;
        char* right = _First2;
        char* left = _First1;
        if (_Count > 0)
        {
            while (*(ushort*)left == *(ushort*)right)
            {
                left++;
                right++;
                remaining--;
                if (remaining <= 0)
                {
                    return 0;
                }
            }

            return (((uint)(*(ushort*)left) >= (uint)(*(ushort*)right)) ? 1 : (-1));
        }

        return 0;
    }

    /// <summary>
    /// A CSV line's storage is a grid vector, so destroying the line tidies that vector: each cell
    /// is destroyed and the storage freed.
    /// </summary>
    internal static unsafe void CsvLineDestroy(TCsvLineW* t)
    {
        GridVectorTidy((std.GridVector*)t);
    }

    /// <summary>
    /// Each cell is 56 bytes, two 28-byte wide strings side by side, so the column count is the
    /// byte span divided by 56; 168 bytes give 3 columns.
    /// </summary>
    internal static unsafe int CsvLineColumnCount(TCsvLineW* t)
    {
        return (*(int*)((nint)((void*)t) + 4) - *(int*)t) / 56;
    }

    /// <summary>
    /// Copies one cell's text into the caller's buffer with wcscpy_s, bounded by bufferSize.
    /// bActual selects the string at cell offset 28, and false selects the one at offset 0. A
    /// negative or too-large index returns false without touching the buffer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CsvLineGetColumnText(TCsvLineW* t, int intIndex,
        char* buffer, int bufferSize, [MarshalAs(UnmanagedType.U1)] bool bActual)
    {
        if (intIndex >= 0)
        {
            int first = *(int*)t;

            if (intIndex < (*(int*)((nint)((void*)t) + 4) - first) / 56)
            {
                if (bActual)
                {
                    std.wstring* actual = (std.wstring*)(first + intIndex * 56 + 28);
                    wcscpy_s(buffer, (uint)bufferSize, (*(uint*)((nint)((void*)actual) + 20) >= 8) ? ((char**)actual)[0] : ((char*)actual));
                    return true;
                }

                std.wstring* display = (std.wstring*)(intIndex * 56 + first);
                wcscpy_s(buffer, (uint)bufferSize, (*(uint*)((nint)((void*)display) + 20) >= 8) ? ((char**)display)[0] : ((char*)display));
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Substring constructor: starts from the empty inline state, then assigns _Count chars of
    /// _Right beginning at _Roff.
    /// </summary>
    internal static unsafe std.wstring* ConstructWString(std.wstring* t, std.wstring* _Right, uint _Roff, uint _Count)
    {
        *(int*)((nint)((void*)t) + 20) = 7;
        *(int*)((nint)((void*)t) + 16) = 0;
        *(short*)t = 0;
        AssignWString(t, _Right, _Roff, _Count);
        return t;
    }

    /// <summary>
    /// Unpacks _Right's active buffer and length, then runs the pointer-and-count search, so the
    /// pattern may contain embedded zero chars.
    /// </summary>
    internal static unsafe uint WStringFind(std.wstring* t, std.wstring* _Right, uint _Off)
    {
        uint length = (uint)(*(int*)((nint)((void*)_Right) + 16));
        char* data = (*(uint*)((nint)((void*)_Right) + 20) >= 8) ? ((char**)_Right)[0] : ((char*)_Right);
        return WStringFind(t, data, _Off, length);
    }

    /// <summary>
    /// Appends a copy of one 56-byte grid cell. When _Val points into the vector's own storage,
    /// growing the vector could move that storage, so that case is handled separately below.
    /// </summary>
    internal static unsafe void GridVectorPushBack(std.GridVector* t, TCsvGridW* _Val)
    {
        uint last = (uint)(*(int*)((nint)((void*)t) + 4));
        // The value counts as inside only if it lies in [first, last); the unsigned compare
        // against last comes first.
        bool inside = ((nuint)_Val < last) && ((uint)(*(int*)t) <= (nuint)_Val);
        if (!inside)
        {
            // last equal to end-of-storage means the vector is full, so capacity for one more cell
            // is reserved before anything is constructed.
            if ((int)last == (*(int*)((nint)((void*)t) + 8)))
            {
                GridVectorReserve(t, 1u);
            }

            TCsvGridW* destination;
            // The new cell is copy-constructed in place at the old last pointer; a null slot skips
            // construction.
            TCsvGridW* allocated = destination = ((TCsvGridW*)(*(int*)((nint)((void*)t) + 4)));
            bool constructed = false;
            try
            {
                if (destination == null)
                {
                    constructed = true;
                }
                else
                {
                    GridConstruct(destination, _Val);
                    constructed = true;
                }
            }
            finally
            {
                if (!constructed)
                {
                    // The two-argument delete has an empty body, so this cleanup path frees
                    // nothing.
                    delete(allocated, destination);
                }
            }

            *(int*)((nint)((void*)t) + 4) = (*(int*)((nint)((void*)t) + 4)) + 56;
            return;
        }

        // The position is saved as an index before the reserve, because reserving may move the
        // storage and leave _Val dangling. The source is then re-derived from the new first
        // pointer: a _Val at first+112 gives index 2, and the copy reads from newFirst+112.
        nint index = ((nint)_Val - *(int*)t) / 56;
        if ((int)last == (*(int*)((nint)((void*)t) + 8)))
        {
            GridVectorReserve(t, 1u);
        }

        TCsvGridW* source = (TCsvGridW*)((index * 56) + (*(int*)t));
        TCsvGridW* target;
        TCsvGridW* reserved = target = ((TCsvGridW*)(*(int*)((nint)((void*)t) + 4)));
        bool done = false;
        try
        {
            if (target == null)
            {
                done = true;
            }
            else
            {
                GridConstruct(target, source);
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(reserved, target);
            }
        }

        *(int*)((nint)((void*)t) + 4) = (*(int*)((nint)((void*)t) + 4)) + 56;
    }

    /// <summary>
    /// Destroys every cell and frees the storage through GridVectorTidy.
    /// </summary>
    internal static unsafe void GridVectorDestroy(std.GridVector* t)
    {
        GridVectorTidy(t);
    }

    /// <summary>
    /// Forward search for _Count chars at _Ptr, starting at _Off. It returns the match's char
    /// position or uint.MaxValue. An empty pattern matches at _Off itself whenever _Off is no
    /// greater than the size; with size 5, offset 5 returns 5.
    /// </summary>
    internal static unsafe uint WStringFind(std.wstring* t, char* _Ptr, uint _Off, uint _Count)
    {
        if ((_Count == 0) && (_Off <= (uint)(*(int*)((nint)((void*)t) + 16))))
        {
            return _Off;
        }

        uint size = (uint)*(int*)((nint)((void*)t) + 16);
        // A start at or past the end cannot match. A pattern longer than the remaining text is
        // also rejected before scanning.
        if (_Off >= size)
        {
            return uint.MaxValue;
        }

        uint remaining = size - _Off;
        if (_Count > remaining)
        {
            return uint.MaxValue;
        }

        // remaining becomes the number of possible start positions. Searching "hello" (size 5)
        // from 0 for a 2-char pattern gives 5-2+1 = 4.
        remaining = (1 - _Count) + remaining;
        uint capacity = (uint)(*(int*)((nint)((void*)t) + 20));
        char* data = (capacity >= 8) ? ((char**)t)[0] : ((char*)t);
        char* start = data + _Off;
        while (true)
        {
            uint left = remaining;
            char* match = start;
            if (remaining <= 0)
            {
                return uint.MaxValue;
            }

            // The scan looks for the pattern's first char, giving up once the possible starts are
            // used up.
            ushort first = *(ushort*)_Ptr;
            while (*(ushort*)match != first)
            {
                match++;

                if (--left <= 0)
                {
                    return uint.MaxValue;
                }
            }

            if (match == null)
            {
                return uint.MaxValue;
            }

            // A full compare confirms a candidate. Searching "hello" for "ll", the scan stops at
            // index 2, the compare succeeds, and 2 is returned relative to the active buffer.
            if (CharTraitsCompare(match, _Ptr, _Count) == 0)
            {
                char* begin = (capacity >= 8) ? ((char**)t)[0] : ((char*)t);
                return (uint)(match - begin);
            }

            // On a failed compare, remaining drops by the chars skipped plus the candidate itself,
            // and scanning resumes one past the candidate.
            remaining = (uint)((int)(-1 - (match - start)) + (int)remaining);
            start = match + 1;
        }
    }

    /// <summary>
    /// Destroys each 56-byte cell from first up to last, frees the storage, then zeroes all three
    /// pointers. A vector whose first pointer is already 0 is only re-zeroed.
    /// </summary>
    internal static unsafe void GridVectorTidy(std.GridVector* t)
    {
        if (*(int*)t != 0)
        {
            ContainerBaseDestruct((std._Container_base0*)t);
            TCsvGridW* current;
            TCsvGridW* last = (TCsvGridW*)(*(int*)((nint)((void*)t) + 4));
            current = (TCsvGridW*)(*(int*)t);
            if ((nint)current != (nint)last)
            {
                do
                {
                    GridDestroy(current);
                    current = (TCsvGridW*)((nint)((void*)current) + 56);
                }
                while ((nint)current != (nint)last);
            }

            delete((void*)(*(int*)t));
        }

        *(int*)t = 0;
        *(int*)((nint)((void*)t) + 4) = 0;
        *(int*)((nint)((void*)t) + 8) = 0;
    }

    /// <summary>
    /// Releases the block; the element count argument is not used.
    /// </summary>
    internal static unsafe void GridAllocatorDeallocate(std.GridAllocator* t, TCsvGridW* _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Copy-constructs one cell at _Pdest from _Src. A null destination skips construction, and the
    /// failure branch calls the empty two-argument delete.
    /// </summary>
    internal static unsafe void GridAllocatorConstruct(std.GridAllocator* _Alval, TCsvGridW* _Pdest, TCsvGridW* _Src)
    {
        TCsvGridW* allocated = _Pdest;
        bool constructed = false;
        try
        {
            if (_Pdest == null)
            {
                constructed = true;
            }
            else
            {
                GridConstruct(_Pdest, _Src);
                constructed = true;
            }
        }
        finally
        {
            if (!constructed)
            {
                delete(allocated, _Pdest);
            }
        }
    }

    /// <summary>
    /// Relocates the cells in [_First, _Last) to _Ptr with the allocator stored at offset 12 of the
    /// vector, and returns the result of GridUninitializedMove.
    /// </summary>
    internal static unsafe TCsvGridW* GridVectorUmove(std.GridVector* t, TCsvGridW* _First, TCsvGridW* _Last, TCsvGridW* _Ptr)
    {
        return GridUninitializedMove(_First, _Last, _Ptr, (std.GridAllocator*)((nint)((void*)t) + 12), 0, default(std._Nonscalar_ptr_iterator_tag));
    }

    /// <summary>
    /// Same append as AppendChars: measure to the terminator, then append by count.
    /// </summary>
    internal static unsafe std.wstring* OperatorPlusAssign(std.wstring* t, char* _Ptr)
    {
        char* end = _Ptr;
        if (*(ushort*)_Ptr != 0)
        {
            do
            {
                end++;
            }
            while (*(ushort*)end != 0);
        }

        uint length = (uint)((int)((nint)((void*)end) - (nint)((void*)_Ptr)) >> 1);
        return AppendWString(t, _Ptr, length);
    }

    /// <summary>
    /// Acts only when the requested capacity is at least the current size and differs from the
    /// current capacity. After WStringGrow succeeds, the saved size and a terminator are written
    /// back, so reserving 20 on a 3-char string keeps size 3.
    /// </summary>
    internal static unsafe void WStringReserve(std.wstring* t, uint _Newcap)
    {
        uint size = (uint)(*(int*)((nint)((void*)t) + 16));
        if (size <= _Newcap && (*(uint*)((nint)((void*)t) + 20)) != _Newcap)
        {
            uint oldSize = size;
            if (WStringGrow(t, _Newcap, true))
            {
                *(int*)((nint)((void*)t) + 16) = (int)oldSize;
                char* data = ((*(uint*)((nint)((void*)t) + 20)) >= 8) ? ((char**)t)[0] : ((char*)t);
                *(short*)(data + oldSize) = 0;
            }
        }
    }

    /// <summary>
    /// Assigns both strings of each cell, the one at offset 0 and the one at offset 28, from source
    /// to destination in order. It returns the destination end; an empty range returns _Dest
    /// unchanged.
    /// </summary>
    internal static unsafe TCsvGridW* GridCopy(TCsvGridW* _First, TCsvGridW* _Last, TCsvGridW* _Dest, std._Nonscalar_ptr_iterator_tag __unnamed003)
    {
        if ((nint)_First != (nint)_Last)
        {
            do
            {
                AssignWString((std.wstring*)_Dest, (std.wstring*)_First, 0u, uint.MaxValue);
                AssignWString((std.wstring*)((nint)((void*)_Dest) + 28), (std.wstring*)((nint)((void*)_First) + 28), 0u, uint.MaxValue);
                _Dest = (TCsvGridW*)((nint)((void*)_Dest) + 56);
                _First = (TCsvGridW*)((nint)((void*)_First) + 56);
            }
            while ((nint)_First != (nint)_Last);
        }

        return _Dest;
    }
    /// <summary>
    /// Empty body: the push-back and construct helpers call this on their failure paths, and it
    /// releases nothing.
    /// </summary>
    internal static unsafe void delete(void* t, void* x)
    {
    }
    /// <summary>
    /// All LCSV_ entry points act on the static csvLine and report 0 when it is null. Here the
    /// column count comes straight from the line's cell vector.
    /// </summary>
    internal static unsafe int LCSV_GetColumnCount()
    {
        if (csvLine == null)
        {
            return 0;
        }

        return CsvLineColumnCount(csvLine);
    }

    /// <summary>
    /// Fetches the text at cell offset 0 of one column (bActual is false). A negative or
    /// out-of-range index yields 0 and leaves the buffer untouched.
    /// </summary>
    internal static unsafe int LCSV_GetColumnText(int iColumnIndex, char* buffer, int bufferSize)
    {
        if (csvLine == null)
        {
            return 0;
        }

        if (iColumnIndex >= 0)
        {
            return (CsvLineColumnCount(csvLine) > iColumnIndex && CsvLineGetColumnText(csvLine, iColumnIndex, buffer, bufferSize, false)) ? 1 : 0;
        }

        return 0;
    }

    /// <summary>
    /// Writes the whole line into buffer with the flag set to true, and returns 1 whenever a line
    /// exists, whatever CsvLineGetText does.
    /// </summary>
    internal static unsafe int LCSV_GetLineText(char* buffer, int bufferSize)
    {
        if (csvLine == null)
        {
            return 0;
        }

        CsvLineGetText(csvLine, buffer, bufferSize, true);
        return 1;
    }

    /// <summary>
    /// Needs a non-negative index and non-null text; CsvLineSetColumnText does the write, and 1 is
    /// returned without checking the index against the column count.
    /// </summary>
    internal static unsafe int LCSV_SetColumnText(int iColumnIndex, char* lpszDisplayText)
    {
        if (csvLine != null)
        {
            if (iColumnIndex >= 0 && lpszDisplayText != null)
            {
                CsvLineSetColumnText(csvLine, iColumnIndex, lpszDisplayText);
                return 1;
            }

            return 0;
        }

        return 0;
    }

    /// <summary>
    /// Destroys the line's contents, frees the object and nulls csvLine, so later LCSV_ calls
    /// return 0 and a second release does nothing.
    /// </summary>
    internal static unsafe void LCSV_Release()
    {
        if (csvLine != null)
        {
            CsvLineDestroy(csvLine);
            delete(csvLine);
            csvLine = null;
        }
    }

    /// <summary>
    /// The native handle is at offset 0, an open flag at 4 and a flush flag at 8. A closed object
    /// returns at once; otherwise buffers are flushed if requested, the handle is closed, and both
    /// flags are cleared so a repeat call exits early.
    /// </summary>
    internal static unsafe void FileObjectClose(FileObject* t)
    {
        if (*(int*)((nint)((void*)t) + 4) == 0)
        {
            return;
        }

        if ((*(int*)((nint)((void*)t) + 8)) != 0)
        {
            FlushFileBuffers((void*)(*(int*)t));
        }

        CloseHandle((void*)(*(int*)t));
        *(int*)((nint)((void*)t) + 4) = 0;
        *(int*)((nint)((void*)t) + 8) = 0;
    }

    /// <summary>
    /// Checks candidates in a fixed order: pure ASCII first (reported as ENCODING_UTF8), then valid
    /// UTF-8 after the three-byte mark 239 187 191, then valid UTF-8 without it (both
    /// ENCODING_UTF8N), then a UTF-16 byte-order mark, and last two-byte Shift-JIS and EUC-JP
    /// patterns. Input that matches nothing stays ENCODING_UNKNOWN.
    /// </summary>
    internal static unsafe CFileUtility.ENCODING_FORMAT DetectEncoding(byte* pbtBuffer, int iBytes)
    {
        CFileUtility.ENCODING_FORMAT result;
        if (IsAscii(pbtBuffer, iBytes) != 0)
        {
            result = CFileUtility.ENCODING_FORMAT.ENCODING_UTF8;
        }
        else if (iBytes >= 3 && *pbtBuffer == 239 && pbtBuffer[1] == 187 && pbtBuffer[2]
            == 191 && IsUtf8(pbtBuffer, 3, iBytes - 3) != 0)
        {
            result = CFileUtility.ENCODING_FORMAT.ENCODING_UTF8N;
        }
        else if (IsUtf8(pbtBuffer, 0, iBytes) != 0)
        {
            result = CFileUtility.ENCODING_FORMAT.ENCODING_UTF8N;
        }
        else
        {
            // The byte-order-mark and multibyte heuristics run only after both UTF-8 tests fail.
            result = DetectBomEncoding(pbtBuffer, iBytes);
            if (result == CFileUtility.ENCODING_FORMAT.ENCODING_UNKNOWN)
            {
                if (LooksLikeShiftJis(pbtBuffer, iBytes) != 0)
                {
                    result = CFileUtility.ENCODING_FORMAT.ENCODING_SJIS;
                }
                else if (LooksLikeEucJp(pbtBuffer, iBytes) != 0)
                {
                    result = CFileUtility.ENCODING_FORMAT.ENCODING_EUCJP;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Inspects only the first two bytes: 255 254 maps to little-endian UTF-16 and 254 255 to
    /// big-endian; anything else, or fewer than 2 bytes, is unknown.
    /// </summary>
    internal static unsafe CFileUtility.ENCODING_FORMAT DetectBomEncoding(byte* pbtBuffer, int iBytes)
    {
        if (iBytes < 2)
        {
            return CFileUtility.ENCODING_FORMAT.ENCODING_UNKNOWN;
        }

        byte first = *pbtBuffer;
        byte second = pbtBuffer[1];
        if (first == 255 && second == 254)
        {
            return CFileUtility.ENCODING_FORMAT.ENCODING_UTF16LE;
        }

        if (first == 254 && second == 255)
        {
            return CFileUtility.ENCODING_FORMAT.ENCODING_UTF16BE;
        }

        return CFileUtility.ENCODING_FORMAT.ENCODING_UNKNOWN;
    }

    /// <summary>
    /// Judges only the first two bytes: the first in 129..254 and the second in 64..254 but not
    /// 127. For example 130 then 160 returns 1, and 130 then 127 returns 0.
    /// </summary>
    internal static unsafe int LooksLikeShiftJis(byte* pbtBuffer, int iBytes)
    {
        if (iBytes >= 2)
        {
            byte first = *pbtBuffer;
            byte second = pbtBuffer[1];
            if (first >= 129 && first <= 254 && second >= 64 && second <= 254 && second != 127)
            {
                return 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Judges only the first two bytes: the first in 161..249 and the second in 64..126 or
    /// 161..254. For example 176 then 162 returns 1, and 176 then 130 returns 0.
    /// </summary>
    internal static unsafe int LooksLikeEucJp(byte* pbtBuffer, int iBytes)
    {
        if (iBytes >= 2)
        {
            byte first = *pbtBuffer;
            byte second = pbtBuffer[1];
            if (first >= 161 && first <= 249)
            {
                if (second >= 64 && second <= 126)
                {
                    return 1;
                }

                if (second >= 161 && second <= 254)
                {
                    return 1;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// PickFoldedLine calls this right after a pick to un-read a line: the field at offset 32 is
    /// copied into the field at offset 36, so the next pick returns the same line again.
    /// </summary>
    internal static unsafe void LinePickerRewind(CStringLinePicker* t)
    {
        *(int*)((nint)((void*)t) + 36) = *(int*)((nint)((void*)t) + 32);
    }

    /// <summary>
    /// Narrow-string version of the reset. The heap buffer is used once capacity reaches 16,
    /// because the 16-byte inline buffer holds 15 chars plus a terminator; the string ends empty
    /// with capacity 15.
    /// </summary>
    internal static unsafe void StringTidy(std.@string* t)
    {
        if ((*(uint*)((nint)((void*)t) + 20)) >= 16U)
        {
            delete((void*)(*(int*)t));
        }

        *(int*)((nint)((void*)t) + 20) = 15;
        *(int*)((nint)((void*)t) + 16) = 0;
        *(sbyte*)t = 0;
    }

    /// <summary>
    /// Measures the narrow input in bytes up to its terminator and assigns that many bytes.
    /// </summary>
    internal static unsafe std.@string* StringAssign(std.@string* t, sbyte* _Ptr)
    {
        sbyte* end = _Ptr;
        if (*_Ptr != 0)
        {
            do
            {
                end++;
            }
            while (*end != 0);
        }

        int length = (int)(end - _Ptr);
        return StringAssign(t, _Ptr, (uint)length);
    }

    /// <summary>
    /// Narrow counterpart of WStringInside, using the 16-char inline threshold; it reports whether
    /// _Ptr lies in [data, data+size).
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringInside(std.@string* t, sbyte* _Ptr)
    {
        if (_Ptr != null)
        {
            uint capacity = (uint)(*(int*)((nint)((void*)t) + 20));
            sbyte* begin = (capacity >= 16) ? ((sbyte**)t)[0] : ((sbyte*)t);
            if ((nuint)_Ptr >= (nuint)begin)
            {
                sbyte* data = (capacity >= 16) ? ((sbyte**)t)[0] : ((sbyte*)t);
                if ((nuint)(data + *(int*)((nint)((void*)t) + 16)) > (nuint)_Ptr)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Compares the whole wide string against psz, whose length comes from scanning to its
    /// terminator; the sign of the result comes from WStringCompare.
    /// </summary>
    internal static unsafe int CStringCompare(StdCString* t, char* psz)
    {
        char* end = psz;
        if (*(ushort*)psz != 0)
        {
            do
            {
                end++;
            }
            while (*(ushort*)end != 0);
        }

        uint length = (uint)((int)((nint)((void*)end) - (nint)((void*)psz)) >> 1);
        return WStringCompare((std.wstring*)t, 0u, (uint)(*(int*)((nint)((void*)t) + 16)), psz, length);
    }

    /// <summary>
    /// Returns the char position of pszSub at or after iStart. The not-found value uint.MaxValue
    /// becomes -1 once cast to int.
    /// </summary>
    internal static unsafe int CStringFind(StdCString* t, char* pszSub, int iStart)
    {
        char* end = pszSub;
        if (*(ushort*)pszSub != 0)
        {
            do
            {
                end++;
            }
            while (*(ushort*)end != 0);
        }

        uint length = (uint)((int)((nint)((void*)end) - (nint)((void*)pszSub)) >> 1);
        return (int)WStringFind((std.wstring*)t, pszSub, (uint)iStart, length);
    }

    internal static unsafe int CStringLength(StdCString* t)
    {
        return *(int*)((nint)((void*)t) + 16);
    }

    internal static unsafe int CStringIsEmpty(StdCString* t)
    {
        return (*(int*)((nint)((void*)t) + 16) == 0) ? 1 : 0;
    }

    /// <summary>
    /// Replaces every occurrence of pszOld with pszNew and returns how many replacements were made.
    /// Example: "aXbX" with "X" replaced by "YY" matches at 1, becomes "aYYbX", then matches at 4
    /// and becomes "aYYbYY", for a count of 2.
    /// </summary>
    internal static unsafe int CStringReplace(StdCString* t, char* pszOld, char* pszNew)
    {
        int count = 0;
        char* oldEnd = pszOld;
        bool hasOld = *(ushort*)pszOld != 0;
        if (hasOld)
        {
            do
            {
                oldEnd++;
            }
            while (*(ushort*)oldEnd != 0);
        }

        int oldLength = (int)((nint)((void*)oldEnd) - (nint)((void*)pszOld)) >> 1;
        char* newEnd = pszNew;
        if (*(ushort*)pszNew != 0)
        {
            do
            {
                newEnd++;
            }
            while (*(ushort*)newEnd != 0);
        }

        int newLength = (int)((nint)((void*)newEnd) - (nint)((void*)pszNew)) >> 1;
        // An empty pattern returns 0 straight away; without this check it would match at every
        // offset, since WStringFind returns _Off for a zero count.
        if (oldLength > 0)
        {
            char* searchEnd = pszOld;
            if (hasOld)
            {
                do
                {
                    searchEnd++;
                }
                while (*(ushort*)searchEnd != 0);
            }

            uint searchLength = (uint)((int)((nint)((void*)searchEnd) - (nint)((void*)pszOld)) >> 1);
            int position = (int)WStringFind((std.wstring*)t, pszOld, 0u, searchLength);
            if (position >= 0)
            {
                do
                {
                    count++;
                    WStringReplace((std.wstring*)t, (uint)position, (uint)oldLength, pszNew);
                    char* nextEnd = pszOld;
                    if (*(ushort*)pszOld != 0)
                    {
                        do
                        {
                            nextEnd++;
                        }
                        while (*(ushort*)nextEnd != 0);
                    }

                    uint nextLength = (uint)((int)((nint)((void*)nextEnd) - (nint)((void*)pszOld)) >> 1);
                    // The next search starts just past the inserted text, so a pattern inside
                    // pszNew is never matched again: replacing "a" with "aa" in "a" resumes at 2
                    // and stops.
                    position = (int)WStringFind((std.wstring*)t, pszOld, (uint)(position + newLength), nextLength);
                }
                while (position >= 0);
            }
        }

        return count;
    }

    /// <summary>
    /// Trims the left side first, then the right, and returns the same object.
    /// </summary>
    internal static unsafe StdCString* CStringTrim(StdCString* t)
    {
        return CStringTrimRight(CStringTrimLeft(t));
    }

    /// <summary>
    /// Allocates the buffer at offset 28 only the first time, with (size+1)*2 bytes, so size 10
    /// gives 22 bytes. Later calls return that same buffer whatever size they pass. A count above
    /// int.MaxValue requests uint.MaxValue bytes instead.
    /// </summary>
    internal static unsafe char* CStringGetBuffer(StdCString* t, int size)
    {
        if ((*(int*)((nint)((void*)t) + 28)) == 0)
        {
            int count = size + 1;
            uint bytes = ((uint)count <= int.MaxValue) ? (uint)(count << 1) : uint.MaxValue;
            *(int*)((nint)((void*)t) + 28) = (int)NewBuffer(bytes);
        }

        return (char*)(*(int*)((nint)((void*)t) + 28));
    }

    /// <summary>
    /// Replaces _N0 chars at _Off with the null-terminated _Ptr, measuring its length by scanning
    /// for the terminator.
    /// </summary>
    internal static unsafe std.wstring* WStringReplace(std.wstring* t, uint _Off, uint _N0, char* _Ptr)
    {
        char* end = _Ptr;
        if (*(ushort*)_Ptr != 0)
        {
            do
            {
                end++;
            }
            while (*(ushort*)end != 0);
        }

        uint length = (uint)((int)((nint)((void*)end) - (nint)((void*)_Ptr)) >> 1);
        return WStringReplace(t, _Off, _N0, _Ptr, length);
    }

    /// <summary>
    /// Backward search: finds the last match starting no later than _Off, or returns uint.MaxValue.
    /// An empty pattern returns the smaller of _Off and the size.
    /// </summary>
    internal static unsafe uint WStringReverseFind(std.wstring* t, char* _Ptr, uint _Off, uint _Count)
    {
        if (_Count == 0)
        {
            uint currentSize = (uint)(*(int*)((nint)((void*)t) + 16));
            return (_Off < currentSize) ? _Off : currentSize;
        }

        uint size = (uint)(*(int*)((nint)((void*)t) + 16));
        if (_Count > size)
        {
            return uint.MaxValue;
        }

        // Candidates start at most at size-_Count: with size 6 and a 2-char pattern, an _Off of
        // uint.MaxValue begins at 4.
        uint lastStart = size - _Count;
        uint start = (_Off < lastStart) ? _Off : lastStart;
        uint capacity = (uint)(*(int*)((nint)((void*)t) + 20));
        char* data = (capacity >= 8) ? ((char**)t)[0] : ((char*)t);
        char* match = data + start;
        ushort first = *(ushort*)_Ptr;
        while (true)
        {
            if (*(ushort*)match == first)
            {
                uint left = _Count;
                char* pattern = _Ptr;
                char* current = match;
                if (_Count == 0)
                {
                    return (uint)(match - data);
                }

                while (*(ushort*)current == *(ushort*)pattern)
                {
                    current++;
                    pattern++;
                    left--;
                    if (left == 0)
                    {
                        return (uint)(match - data);
                    }
                }
            }

            // Once position 0 has been tried without a match, the search gives up instead of
            // stepping before the buffer.
            if ((nint)match == (nint)WStringData(t))
            {
                return uint.MaxValue;
            }

            match--;
        }
    }

    /// <summary>
    /// Converts the narrow text at offset 4 (size at 20, capacity at 24) with code page 65001 into
    /// the wide string at offset 88. The first call passes a null output to get the char count; the
    /// second does the conversion. It returns that count, or 0 for empty input, in which case
    /// offset 88 is left untouched.
    /// </summary>
    internal static unsafe int Utf8ToWide(CharsetUtf8* t)
    {
        int sourceLength = *(int*)((nint)((void*)t) + 20);
        if (sourceLength == 0)
        {
            return 0;
        }

        sbyte* source = ((*(uint*)((nint)((void*)t) + 4 + 20)) >= 16) ?
            *(sbyte**)((nint)((void*)t) + 4) : ((sbyte*)((nint)((void*)t) + 4));
        int converted = MultiByteToWideChar(65001u, 0u, source, sourceLength, null, 0);
        int count = converted + 1;
        // One extra char for the terminator, doubled into bytes: 5 converted chars need 12 bytes.
        // A count above int.MaxValue requests uint.MaxValue bytes instead.
        char* buffer = (char*)NewBuffer((uint)(((uint)count <= int.MaxValue) ? (count << 1) : (-1)));
        source = ((*(uint*)((nint)((void*)t) + 4 + 20)) >= 16) ?
            *(sbyte**)((nint)((void*)t) + 4) : ((sbyte*)((nint)((void*)t) + 4));
        MultiByteToWideChar(65001u, 0u, source, sourceLength, buffer, converted);
        // The conversion covers exactly sourceLength bytes and does not append a terminator, so
        // one is written here before the scan that measures the text.
        buffer[converted] = '\0';
        char* end = buffer;
        if (*(ushort*)buffer != 0)
        {
            do
            {
                end++;
            }
            while (*(ushort*)end != 0);
        }

        uint length = (uint)((int)((nint)((void*)end) - (nint)((void*)buffer)) >> 1);
        AssignWString((std.wstring*)((nint)((void*)t) + 88), buffer, length);
        DeleteBuffer(buffer);
        return converted;
    }

    /// <summary>
    /// Reverse direction: the wide text at offset 32 (size at 48, capacity at 52) is converted with
    /// code page 65001 into the narrow string at offset 60. The buffer is converted+1 bytes so the
    /// terminator fits: 7 bytes of output need 8.
    /// </summary>
    internal static unsafe int WideToUtf8(CharsetUtf8* t)
    {
        int sourceLength = *(int*)((nint)((void*)t) + 48);
        if (sourceLength == 0)
        {
            return 0;
        }

        char* source = (*(uint*)((nint)((void*)t) + 32 + 20) >= 8) ?
            *(char**)((nint)((void*)t) + 32) : ((char*)((nint)((void*)t) + 32));
        int converted = WideCharToMultiByte(65001u, 0u, source, sourceLength, null, 0, null, null);
        sbyte* buffer = (sbyte*)NewBuffer((uint)(converted + 1));
        source = (*(uint*)((nint)((void*)t) + 32 + 20) >= 8) ?
            *(char**)((nint)((void*)t) + 32) : ((char*)((nint)((void*)t) + 32));
        WideCharToMultiByte(65001u, 0u, source, sourceLength, buffer, converted, null, null);
        buffer[converted] = 0;
        sbyte* end = buffer;
        if (*buffer != 0)
        {
            do
            {
                end++;
            }
            while (*end != 0);
        }

        int length = (int)(end - buffer);
        StringAssign((std.@string*)((nint)((void*)t) + 60), buffer, (uint)length);
        DeleteBuffer(buffer);
        return converted;
    }

    /// <summary>
    /// Same two-pass conversion as Utf8ToWide, with code page 0 instead of 65001.
    /// </summary>
    internal static unsafe int DefaultToWide(CharsetDefault* t)
    {
        int sourceLength = *(int*)((nint)((void*)t) + 20);
        if (sourceLength == 0)
        {
            return 0;
        }

        sbyte* source = ((*(uint*)((nint)((void*)t) + 4 + 20)) >= 16) ?
            *(sbyte**)((nint)((void*)t) + 4) : ((sbyte*)((nint)((void*)t) + 4));
        int converted = MultiByteToWideChar(0u, 0u, source, sourceLength, null, 0);
        int count = converted + 1;
        char* buffer = (char*)NewBuffer((uint)(((uint)count <= int.MaxValue) ? (count << 1) : (-1)));
        source = ((*(uint*)((nint)((void*)t) + 4 + 20)) >= 16) ?
            *(sbyte**)((nint)((void*)t) + 4) : ((sbyte*)((nint)((void*)t) + 4));
        MultiByteToWideChar(0u, 0u, source, sourceLength, buffer, converted);
        buffer[converted] = '\0';
        char* end = buffer;
        if (*(ushort*)buffer != 0)
        {
            do
            {
                end++;
            }
            while (*(ushort*)end != 0);
        }

        uint length = (uint)((int)((nint)((void*)end) - (nint)((void*)buffer)) >> 1);
        AssignWString((std.wstring*)((nint)((void*)t) + 88), buffer, length);
        DeleteBuffer(buffer);
        return converted;
    }

    /// <summary>
    /// Same two-pass conversion as WideToUtf8, with code page 0.
    /// </summary>
    internal static unsafe int WideToDefault(CharsetDefault* t)
    {
        int sourceLength = *(int*)((nint)((void*)t) + 48);
        if (sourceLength == 0)
        {
            return 0;
        }

        char* source = (*(uint*)((nint)((void*)t) + 32 + 20) >= 8) ?
            *(char**)((nint)((void*)t) + 32) : ((char*)((nint)((void*)t) + 32));
        int converted = WideCharToMultiByte(0u, 0u, source, sourceLength, null, 0, null, null);
        sbyte* buffer = (sbyte*)NewBuffer((uint)(converted + 1));
        source = (*(uint*)((nint)((void*)t) + 32 + 20) >= 8) ?
            *(char**)((nint)((void*)t) + 32) : ((char*)((nint)((void*)t) + 32));
        WideCharToMultiByte(0u, 0u, source, sourceLength, buffer, converted, null, null);
        buffer[converted] = 0;
        sbyte* end = buffer;
        if (*buffer != 0)
        {
            do
            {
                end++;
            }
            while (*end != 0);
        }

        int length = (int)(end - buffer);
        StringAssign((std.@string*)((nint)((void*)t) + 60), buffer, (uint)length);
        DeleteBuffer(buffer);
        return converted;
    }

    /// <summary>
    /// Frees the converted buffer held at offset 0 unless the constructor stored null there.
    /// </summary>
    internal static unsafe void WideToAsciiDestroy(WideToAscii* t)
    {
        uint buffer = (uint)(*(int*)t);
        if (buffer != 0)
        {
            DeleteBuffer((void*)buffer);
        }
    }

    /// <summary>
    /// A null input stores a null buffer. Otherwise the length passed includes the terminator, so
    /// "ab" converts 3 chars and the output is null-terminated; the first call sizes the buffer,
    /// and the second fills it.
    /// </summary>
    internal static unsafe void WideToAsciiConstruct(WideToAscii* t, char* psz, uint nConvertCodePage)
    {
        if (psz == null)
        {
            *(int*)t = 0;
            return;
        }

        int sourceLength = lstrlenW(psz) + 1;
        int required = WideCharToMultiByte(nConvertCodePage, 0u, psz, sourceLength, null, 0, null, null);
        void* buffer = NewBuffer((uint)required);
        *(int*)t = (int)buffer;
        WideCharToMultiByte(nConvertCodePage, 0u, psz, sourceLength, (sbyte*)buffer, required, null, null);
    }

    /// <summary>
    /// Frees the wide buffer at offset 0 when it is not null.
    /// </summary>
    internal static unsafe void AsciiToWideDestroy(AsciiToWide* t)
    {
        uint buffer = (uint)(*(int*)t);
        if (buffer != 0)
        {
            DeleteBuffer((void*)buffer);
        }
    }

    /// <summary>
    /// Narrow-to-wide mirror of WideToAsciiConstruct. The terminator is included in the source
    /// length, and the char count from the size query is doubled into bytes.
    /// </summary>
    internal static unsafe void AsciiToWideConstruct(AsciiToWide* t, sbyte* psz, uint nConvertCodePage)
    {
        if (psz == null)
        {
            *(int*)t = 0;
            return;
        }

        int sourceLength = lstrlenA(psz) + 1;
        int required = MultiByteToWideChar(nConvertCodePage, 0u, psz, sourceLength, null, 0);
        int bytes = ((uint)required <= int.MaxValue) ? (required << 1) : (-1);
        void* buffer = NewBuffer((uint)bytes);
        *(int*)t = (int)buffer;
        MultiByteToWideChar(nConvertCodePage, 0u, psz, sourceLength, (char*)buffer, required);
    }

    /// <summary>
    /// Maps one hex digit to its value: '0'..'9' give 0..9, 'A'..'F' give 10..15, 'a'..'f' give
    /// 10..15. Example: 'B' (66) - 55 = 11. Any other char yields 0, the same as '0'. The unsigned
    /// casts turn chars below each range into large values, so one compare checks both ends.
    /// </summary>
    internal static int DecodeHexadecimal(sbyte hexChar)
    {
        if ((uint)(hexChar - 48) <= 9)
        {
            return hexChar - 48;
        }

        if ((uint)(hexChar - 65) <= 5)
        {
            return hexChar - 55;
        }

        if ((uint)(hexChar - 97) <= 5)
        {
            return hexChar - 87;
        }

        return 0;
    }

    /// <summary>
    /// After decoding, the reported size is one less than what the decoder wrote, so the final byte
    /// is left out. A size of 0 stays 0.
    /// </summary>
    internal static unsafe void DecodingGetData(Decoding* t, byte** ppBuffer, uint* dwSize)
    {
        DecodingDecode(t, ppBuffer, dwSize);
        uint size = *dwSize;
        if (size > 0)
        {
            *dwSize = size - 1;
        }
    }

    /// <summary>
    /// Empty text returns 0 without encoding. Otherwise the text from the start up to its first
    /// zero byte is encoded, and the length field at offset 44 is returned.
    /// </summary>
    internal static unsafe uint EncodingEncodeString(Encoding* t)
    {
        if (*(int*)((nint)((void*)t) + 16) == 0)
        {
            return 0;
        }

        sbyte* data = ((*(uint*)((nint)((void*)t) + 20)) >= 16) ? ((sbyte**)t)[0] : ((sbyte*)t);
        sbyte* end = data;
        if (*data != 0)
        {
            do
            {
                end++;
            }
            while (*end != 0);
        }

        int length = (int)(end - data);
        EncodingEncode(t, (byte*)data, (uint)length);
        return (uint)(*(int*)((nint)((void*)t) + 44));
    }

    internal static unsafe void EncodingEncodeData(Encoding* t, byte* pFileData, uint dwFileSize)
    {
        EncodingEncode(t, pFileData, dwFileSize);
    }

    /// <summary>
    /// Registers ReleaseAtExit in the module's exit list, so it runs when that list is executed.
    /// </summary>
    internal static unsafe void RegisterAtExit()
    {
        _atexit_m((delegate*<void>)(&ReleaseAtExit));
    }

    /// <summary>
    /// Allocates a 20-byte block and constructs the multi-contact object in it. A failed allocation
    /// returns null, and if the constructor throws, the finally block frees the block before the
    /// exception leaves.
    /// </summary>
    internal static unsafe MultiContactVcard* LVCARD_NewMultiContactVcard()
    {
        MultiContactVcardImpl* allocated = (MultiContactVcardImpl*)@new(20u);
        bool constructed = false;
        MultiContactVcardImpl* result;
        try
        {
            if (allocated != null)
            {
                result = MultiContactConstruct(allocated);
            }
            else
            {
                result = null;
            }

            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(allocated);
            }
        }

        return (MultiContactVcard*)result;
    }

    internal static void ThrowOutOfMemory()
    {
        AtlThrow(-2147024882);
    }

    /// <summary>
    /// Turns a positive Win32 error into an HRESULT by keeping the low 16 bits and OR-ing in
    /// 2147942400: error 5 becomes 2147942405. A zero error, or one with the top bit set, passes
    /// through unchanged.
    /// </summary>
    internal static void ThrowLastError()
    {
        uint error = GetLastError();
        uint hresult = (int)error > 0 ? ((error & 65535u) | 2147942400u) : error;
        AtlThrow((int)hresult);
    }

    /// <summary>
    /// Contacts are stored as 4-byte pointers in a vector at offset 4, so the count is the byte
    /// span shifted right by 2; 12 bytes give 3.
    /// </summary>
    internal static unsafe int MultiContactCount(MultiContactVcardImpl* t)
    {
        return (*(int*)((nint)((void*)t) + 4 + 4) - *(int*)((nint)((void*)t) + 4)) >> 2;
    }

    /// <summary>
    /// Frees only the pointer array; the cards it points to are not destroyed here. All three
    /// pointers are then zeroed.
    /// </summary>
    internal static unsafe void CardVectorTidy(std.CardVector* t)
    {
        if (*(int*)t != 0)
        {
            ContainerBaseDestruct((std._Container_base0*)t);
            delete((void*)(*(int*)t));
        }

        *(int*)t = 0;
        *(int*)((nint)((void*)t) + 4) = 0;
        *(int*)((nint)((void*)t) + 8) = 0;
    }

    /// <summary>
    /// Appends one card pointer. When _Val points into the vector's own array, its index is saved
    /// before reserving, because growth may move the array, and the value is then read from the new
    /// array.
    /// </summary>
    internal static unsafe void CardVectorPushBack(std.CardVector* t, vCardImpl** _Val)
    {
        uint last = (uint)(*(int*)((nint)((void*)t) + 4));
        bool inside = ((nuint)_Val < last) && ((uint)(*(int*)t) <= (nuint)_Val);
        if (inside)
        {
            nint index = ((nint)_Val - *(int*)t) >> 2;
            if ((int)last == (*(int*)((nint)((void*)t) + 8)))
            {
                CardVectorReserve(t, 1u);
            }

            vCardImpl** source = (vCardImpl**)((index * 4) + *(int*)t);
            vCardImpl** destination;
            vCardImpl** allocated = destination = (vCardImpl**)(*(int*)((nint)((void*)t) + 4));
            bool constructed = false;
            try
            {
                if (destination == null)
                {
                    constructed = true;
                }
                else
                {
                    *(int*)destination = *(int*)source;
                    constructed = true;
                }
            }
            finally
            {
                if (!constructed)
                {
                    delete(allocated, destination);
                }
            }

            *(int*)((nint)((void*)t) + 4) = (*(int*)((nint)((void*)t) + 4)) + 4;
            return;
        }

        if ((int)last == (*(int*)((nint)((void*)t) + 8)))
        {
            CardVectorReserve(t, 1u);
        }

        vCardImpl** target;
        vCardImpl** reserved = target = ((vCardImpl**)(*(int*)((nint)((void*)t) + 4)));
        bool done = false;
        try
        {
            if (target == null)
            {
                done = true;
            }
            else
            {
                *(int*)target = *(int*)_Val;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(reserved, target);
            }
        }

        *(int*)((nint)((void*)t) + 4) = (*(int*)((nint)((void*)t) + 4)) + 4;
    }

    /// <summary>
    /// Frees the converted text only when it is not the inline 128-byte buffer at offset 4 of the
    /// object.
    /// </summary>
    internal static unsafe void WideToMultiBufferDestroy(ATL.CW2AEX* t)
    {
        sbyte* buffer = *(sbyte**)t;
        if ((nint)buffer != (nint)t + 4)
        {
            free(buffer);
        }
    }

    /// <summary>
    /// The first attempt allows 4 bytes per source char, terminator included: "abc" gives 4 chars
    /// and 16 bytes, which fits the 128-byte inline buffer. If conversion fails with error 122, the
    /// exact size is queried and the conversion retried once; any other failure, or a failed retry,
    /// throws through ThrowLastError.
    /// </summary>
    internal static unsafe void WideToMultiBufferInit(ATL.CW2AEX* t, char* psz, uint nConvertCodePage)
    {
        if (psz == null)
        {
            *(int*)t = 0;
            return;
        }

        int sourceLength = lstrlenW(psz) + 1;
        int bufferLength = sourceLength << 2;
        AllocMultiByteBuffer((sbyte**)t, bufferLength, (sbyte*)((nint)((void*)t) + 4), 128);
        if (WideCharToMultiByte(nConvertCodePage, 0u, psz, sourceLength,
            *(sbyte**)t, bufferLength, null, null) == 0)
        {
            if (GetLastError() == 122u)
            {
                bufferLength = WideCharToMultiByte(nConvertCodePage, 0u, psz, sourceLength, null, 0, null, null);
                AllocMultiByteBuffer((sbyte**)t, bufferLength, (sbyte*)((nint)((void*)t) + 4), 128);
                if (WideCharToMultiByte(nConvertCodePage, 0u, psz, sourceLength,
                    *(sbyte**)t, bufferLength, null, null) != 0)
                {
                    return;
                }
            }

            ThrowLastError();
        }
    }

    internal static unsafe void CardAllocatorDeallocate(std.CardAllocator* t, vCardImpl** _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Chooses where the buffer lives from where it lives now and from nLength. A heap buffer is
    /// resized with _recalloc, or freed in favour of the inline buffer when nLength fits. An inline
    /// buffer either stays or is replaced by a fresh calloc block. The null and negative-length
    /// checks all throw the same argument code.
    /// </summary>
    internal static unsafe void AllocMultiByteBuffer(sbyte** ppBuff, int nLength, sbyte* pszFixedBuffer, int nFixedBufferLength)
    {
        if (ppBuff == null)
        {
            AtlThrow(-2147024809);
        }

        if (nLength < 0)
        {
            AtlThrow(-2147024809);
        }

        if (pszFixedBuffer == null)
        {
            AtlThrow(-2147024809);
        }

        uint current = (uint)(*(int*)ppBuff);
        if ((int)current != (nint)pszFixedBuffer)
        {
            if (nLength > nFixedBufferLength)
            {
                // A failed resize throws before *ppBuff is overwritten, so the caller still holds
                // the old heap block.
                sbyte* reallocated = (sbyte*)_recalloc((void*)current, (uint)nLength, 1u);
                if (reallocated == null)
                {
                    AtlThrow(-2147024882);
                }

                *ppBuff = reallocated;
            }
            else
            {
                free((void*)current);
                *ppBuff = pszFixedBuffer;
            }
        }
        else if (nLength > nFixedBufferLength)
        {
            *ppBuff = (sbyte*)calloc((uint)nLength, 1u);
        }
        else
        {
            *ppBuff = pszFixedBuffer;
        }

        // This catches a calloc failure on the inline-to-heap path, throwing the same code
        // ThrowOutOfMemory uses.
        if (*(int*)ppBuff == 0)
        {
            AtlThrow(-2147024882);
        }
    }

    /// <summary>
    /// Copies the pointer range with memmove and returns one past the last copied slot: 3 pointers
    /// copy 12 bytes and return _Ptr+12.
    /// </summary>
    internal static unsafe vCardImpl** CardVectorUmove(std.CardVector* t, vCardImpl** _First, vCardImpl** _Last, vCardImpl** _Ptr)
    {
        uint bytes = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
        return (vCardImpl**)((nint)memmove(_Ptr, _First, bytes) + (int)bytes);
    }

    /// <summary>
    /// Looks the name up in the parameter vector whose pointer is stored at offset 84; a null name
    /// returns 0 without searching.
    /// </summary>
    internal static unsafe int TypeFactoryHasParam(TypeFactory* t, char* keyName)
    {
        if (keyName == null)
        {
            return 0;
        }

        return (PairVectorFind((std.PairVector*)(*(int*)((nint)((void*)t) + 84)), keyName) != null) ? 1 : 0;
    }

    /// <summary>
    /// Returns a pointer into the matching pair, 512 bytes past its start, not a copy. A null name
    /// or no match gives null.
    /// </summary>
    internal static unsafe char* TypeFactoryGetParam(TypeFactory* t, char* keyName)
    {
        if (keyName != null)
        {
            NAME_VALUE_PAIR* pair = PairVectorFind((std.PairVector*)(*(int*)((nint)((void*)t) + 84)), keyName);
            if (pair != null)
            {
                return (char*)((nint)((void*)pair) + 512);
            }
        }

        return null;
    }

    /// <summary>
    /// Allocates a 148-byte item and constructs it from the type name, the decoded value and the
    /// factory's string at offset 28. It then hands the item to TypeFactoryAddItem even when
    /// allocation returned null. If the constructor throws, the block is freed in the finally.
    /// </summary>
    internal static unsafe vCardItemImpl* TypeFactoryCreateItem(TypeFactory* t, char* pTypeName, char* decodedValue)
    {
        vCardItemImpl* allocated = (vCardItemImpl*)@new(148u);
        bool constructed = false;
        vCardItemImpl* item;
        try
        {
            if (allocated != null)
            {
                std.wstring* factoryString = (std.wstring*)((nint)((void*)t) + 28);
                char* text = (*(uint*)((nint)((void*)factoryString) + 20) >= 8) ?
                    ((char**)factoryString)[0] : ((char*)factoryString);
                item = ItemConstruct(allocated, pTypeName, decodedValue, text);
            }
            else
            {
                item = null;
            }

            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(allocated);
            }
        }

        TypeFactoryAddItem(t, (vCardItem*)item);
        return item;
    }

    /// <summary>
    /// Resets and frees every string through WStringVectorTidy.
    /// </summary>
    internal static unsafe void WStringVectorDestroy(std.WStringVector* t)
    {
        WStringVectorTidy(t);
    }

    /// <summary>
    /// Elements are 28-byte wide strings, so position 2 is first+56. There is no bounds check.
    /// </summary>
    internal static unsafe std.wstring* WStringVectorAt(std.WStringVector* t, uint _Pos)
    {
        return (std.wstring*)((int)(_Pos * 28) + (*(int*)t));
    }

    /// <summary>
    /// Same self-aliasing append as CardVectorPushBack, for pair pointers: the index is saved
    /// before the reserve, then the value is read from the possibly moved array.
    /// </summary>
    internal static unsafe void PairVectorPushBack(std.PairVector* t, NAME_VALUE_PAIR** _Val)
    {
        uint last = (uint)(*(int*)((nint)((void*)t) + 4));
        bool inside = ((nuint)_Val < last) && ((uint)(*(int*)t) <= (nuint)_Val);
        if (inside)
        {
            nint index = ((nint)_Val - *(int*)t) >> 2;
            if ((int)last == (*(int*)((nint)((void*)t) + 8)))
            {
                PairVectorReserve(t, 1u);
            }

            NAME_VALUE_PAIR** source = (NAME_VALUE_PAIR**)((index * 4) + *(int*)t);
            NAME_VALUE_PAIR** destination;
            NAME_VALUE_PAIR** allocated = destination =
                ((NAME_VALUE_PAIR**)(*(int*)((nint)((void*)t) + 4)));
            bool constructed = false;
            try
            {
                if (destination == null)
                {
                    constructed = true;
                }
                else
                {
                    *(int*)destination = *(int*)source;
                    constructed = true;
                }
            }
            finally
            {
                if (!constructed)
                {
                    delete(allocated, destination);
                }
            }

            *(int*)((nint)((void*)t) + 4) = (*(int*)((nint)((void*)t) + 4) + 4);
            return;
        }

        if ((int)last == (*(int*)((nint)((void*)t) + 8)))
        {
            PairVectorReserve(t, 1u);
        }

        NAME_VALUE_PAIR** target;
        NAME_VALUE_PAIR** reserved = target = (NAME_VALUE_PAIR**)(*(int*)((nint)((void*)t) + 4));
        bool done = false;
        try
        {
            if (target == null)
            {
                done = true;
            }
            else
            {
                *(int*)target = *(int*)_Val;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(reserved, target);
            }
        }

        *(int*)((nint)((void*)t) + 4) = (*(int*)((nint)((void*)t) + 4) + 4);
    }

    /// <summary>
    /// Resets each 28-byte string, freeing its heap buffer when capacity is at least 8, then frees
    /// the array and zeroes the three pointers.
    /// </summary>
    internal static unsafe void WStringVectorTidy(std.WStringVector* t)
    {
        if (*(int*)t != 0)
        {
            ContainerBaseDestruct((std._Container_base0*)t);
            std.wstring* current;
            std.wstring* last = (std.wstring*)(*(int*)((nint)((void*)t) + 4));
            current = (std.wstring*)(*(int*)t);
            if ((nint)current != (nint)last)
            {
                do
                {
                    if ((*(uint*)((nint)((void*)current) + 20)) >= 8)
                    {
                        delete((void*)(*(int*)current));
                    }

                    *(int*)((nint)((void*)current) + 20) = 7;
                    *(int*)((nint)((void*)current) + 16) = 0;
                    *(short*)current = 0;
                    current = (std.wstring*)((nint)((void*)current) + 28);
                }
                while ((nint)current != (nint)last);
            }

            delete((void*)(*(int*)t));
        }

        *(int*)t = 0;
        *(int*)((nint)((void*)t) + 4) = 0;
        *(int*)((nint)((void*)t) + 8) = 0;
    }

    /// <summary>
    /// Resets each string in [_First, _Last) to the empty inline state but leaves the array itself
    /// allocated.
    /// </summary>
    internal static unsafe void WStringVectorDestroyRange(std.WStringVector* t, std.wstring* _First, std.wstring* _Last)
    {
        std.wstring* current = _First;
        if ((nint)_First != (nint)_Last)
        {
            do
            {
                if ((*(uint*)((nint)((void*)current) + 20)) >= 8)
                {
                    delete((void*)(*(int*)current));
                }

                *(int*)((nint)((void*)current) + 20) = 7;
                *(int*)((nint)((void*)current) + 16) = 0;
                *(short*)current = 0;
                current = (std.wstring*)((nint)((void*)current) + 28);
            }
            while ((nint)current != (nint)((void*)_Last));
        }
    }

    internal static unsafe void WStringAllocatorDeallocate(std.WStringAllocator* t, std.wstring* _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }

    internal static unsafe void PairAllocatorDeallocate(std.PairAllocator* t, NAME_VALUE_PAIR** _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Compares the whole string with the null-terminated _Right; true only on an exact,
    /// case-sensitive match of content and length.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool WStringEquals(std.wstring* _Left, char* _Right)
    {
        char* end = _Right;
        if (*(ushort*)_Right != 0)
        {
            do
            {
                end++;
            }
            while (*(ushort*)end != 0);
        }

        uint length = (uint)((int)((nint)((void*)end) - (nint)((void*)_Right)) >> 1);
        return WStringCompare(_Left, 0u, (uint)(*(int*)((nint)((void*)_Left) + 16)), _Right, length) == 0;
    }

    /// <summary>
    /// Relocates pair pointers with memmove and returns the end of the copied range.
    /// </summary>
    internal static unsafe NAME_VALUE_PAIR** PairVectorUmove(std.PairVector* t, NAME_VALUE_PAIR** _First,
        NAME_VALUE_PAIR** _Last, NAME_VALUE_PAIR** _Ptr)
    {
        uint bytes = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
        return (NAME_VALUE_PAIR**)((nint)memmove(_Ptr, _First, bytes) + (int)bytes);
    }

    /// <summary>
    /// Relocates strings with the allocator stored at offset 12 of the vector, through
    /// WStringUninitializedMove.
    /// </summary>
    internal static unsafe std.wstring* WStringVectorUmove(std.WStringVector* t, std.wstring* _First, std.wstring* _Last, std.wstring* _Ptr)
    {
        return WStringUninitializedMove(_First, _Last, _Ptr, (std.WStringAllocator*)((nint)((void*)t) + 12), 0,
            default(std._Nonscalar_ptr_iterator_tag));
    }

    /// <summary>
    /// Sets _Pdest to the empty inline state, then move-assigns from _Src, which leaves _Src with
    /// size and capacity 0. A null destination skips both steps.
    /// </summary>
    internal static unsafe void WStringAllocatorConstruct(std.WStringAllocator* _Alval, std.wstring* _Pdest, std.wstring* _Src)
    {
        std.wstring* allocated = _Pdest;
        bool constructed = false;
        try
        {
            if (_Pdest == null)
            {
                constructed = true;
            }
            else
            {
                *(int*)((nint)((void*)_Pdest) + 20) = 7;
                *(int*)((nint)((void*)_Pdest) + 16) = 0;
                *(short*)_Pdest = 0;
                MoveAssignWString(_Pdest, _Src);
                constructed = true;
            }
        }
        finally
        {
            if (!constructed)
            {
                delete(allocated, _Pdest);
            }
        }
    }

    /// <summary>
    /// Frees a heap buffer when capacity is at least 8 and leaves the string empty, with the array
    /// slot itself untouched.
    /// </summary>
    internal static unsafe void WStringAllocatorDestroy(std.WStringAllocator* _Alval, std.wstring* _Pdest)
    {
        if ((*(uint*)((nint)((void*)_Pdest) + 20)) >= 8)
        {
            delete((void*)(*(int*)_Pdest));
        }

        *(int*)((nint)((void*)_Pdest) + 20) = 7;
        *(int*)((nint)((void*)_Pdest) + 16) = 0;
        *(short*)_Pdest = 0;
    }

    /// <summary>
    /// Each address part is a 28-byte wide string, placed one after another from offset 180. These
    /// tests read each string's size field, at 196, 224 and so on, and non-zero means the part is
    /// present.
    /// </summary>
    internal static unsafe int AddressHasPostOfficeBox(vCardAddressImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 196) == 0)
        {
            return 0;
        }

        return 1;
    }

    internal static unsafe int AddressHasExtendedAddress(vCardAddressImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 224) == 0)
        {
            return 0;
        }

        return 1;
    }

    internal static unsafe int AddressHasStreet(vCardAddressImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 252) == 0)
        {
            return 0;
        }

        return 1;
    }

    internal static unsafe int AddressHasLocality(vCardAddressImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 280) == 0)
        {
            return 0;
        }

        return 1;
    }

    internal static unsafe int AddressHasRegion(vCardAddressImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 308) == 0)
        {
            return 0;
        }

        return 1;
    }

    internal static unsafe int AddressHasPostalCode(vCardAddressImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 336) == 0)
        {
            return 0;
        }

        return 1;
    }

    internal static unsafe int AddressHasCountry(vCardAddressImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 364) == 0)
        {
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// Display-name parts follow the same 28-byte spacing from offset 180, so the size fields
    /// checked here are 196 through 308.
    /// </summary>
    internal static unsafe int DispNameHasFamilyName(vCardDispNameImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 196) == 0)
        {
            return 0;
        }

        return 1;
    }

    internal static unsafe int DispNameHasGivenName(vCardDispNameImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 224) == 0)
        {
            return 0;
        }

        return 1;
    }

    internal static unsafe int DispNameHasAdditionalNames(vCardDispNameImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 252) == 0)
        {
            return 0;
        }

        return 1;
    }

    internal static unsafe int DispNameHasPrefix(vCardDispNameImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 280) == 0)
        {
            return 0;
        }

        return 1;
    }

    internal static unsafe int DispNameHasSuffix(vCardDispNameImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 308) == 0)
        {
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// Plain items sit 148 bytes apart, the same size TypeFactoryCreateItem allocates: offsets 4,
    /// 528, 676, 824, 1208, 1548 and 1696. The display name, organization and photo fill the larger
    /// gaps.
    /// </summary>
    internal static unsafe vCardItem* CardItem1(vCardImpl* t)
    {
        return (vCardItem*)((nint)((void*)t) + 4);
    }

    internal static unsafe vCardDispName* CardDisplayName(vCardImpl* t)
    {
        return (vCardDispName*)((nint)((void*)t) + 152);
    }

    internal static unsafe vCardItem* CardItem2(vCardImpl* t)
    {
        return (vCardItem*)((nint)((void*)t) + 528);
    }

    internal static unsafe vCardItem* CardItem3(vCardImpl* t)
    {
        return (vCardItem*)((nint)((void*)t) + 676);
    }

    internal static unsafe vCardItem* CardItem5(vCardImpl* t)
    {
        return (vCardItem*)((nint)((void*)t) + 1208);
    }

    internal static unsafe vCardItem* CardItem4(vCardImpl* t)
    {
        return (vCardItem*)((nint)((void*)t) + 824);
    }

    internal static unsafe vCardOrg* CardOrganization(vCardImpl* t)
    {
        return (vCardOrg*)((nint)((void*)t) + 972);
    }

    internal static unsafe vCardPhoto* CardPhoto(vCardImpl* t)
    {
        return (vCardPhoto*)((nint)((void*)t) + 1356);
    }

    internal static unsafe vCardItem* CardItem6(vCardImpl* t)
    {
        return (vCardItem*)((nint)((void*)t) + 1548);
    }

    internal static unsafe vCardItem* CardItem7(vCardImpl* t)
    {
        return (vCardItem*)((nint)((void*)t) + 1696);
    }

    /// <summary>
    /// The card's list is a pointer vector at offset 1860, so the count is its byte span shifted
    /// right by 2.
    /// </summary>
    internal static unsafe int CardListCount(vCardImpl* t)
    {
        return (*(int*)((nint)((void*)t) + 1860 + 4) - *(int*)((nint)((void*)t) + 1860)) >> 2;
    }

    /// <summary>
    /// Counts pointers in pItemList; t is not read.
    /// </summary>
    internal static unsafe int CardItemListCount(vCardImpl* t, std.ItemVector* pItemList)
    {
        return (*(int*)((nint)((void*)pItemList) + 4) - *(int*)pItemList) >> 2;
    }

    /// <summary>
    /// Frees only the item pointer array, not the items, then zeroes the three pointers.
    /// </summary>
    internal static unsafe void ItemVectorTidy(std.ItemVector* t)
    {
        if (*(int*)t != 0)
        {
            ContainerBaseDestruct((std._Container_base0*)t);
            delete((void*)(*(int*)t));
        }

        *(int*)t = 0;
        *(int*)((nint)((void*)t) + 4) = 0;
        *(int*)((nint)((void*)t) + 8) = 0;
    }

    /// <summary>
    /// Same self-aliasing append for item pointers: the index is saved before the reserve, then the
    /// value is read from the possibly moved array.
    /// </summary>
    internal static unsafe void ItemVectorPushBack(std.ItemVector* t, vCardItemImpl** _Val)
    {
        uint last = (uint)(*(int*)((nint)((void*)t) + 4));
        bool inside = ((nuint)_Val < last) && ((uint)(*(int*)t) <= (nuint)_Val);
        if (inside)
        {
            nint index = ((nint)_Val - *(int*)t) >> 2;
            if ((int)last == (*(int*)((nint)((void*)t) + 8)))
            {
                ItemVectorReserve(t, 1u);
            }

            vCardItemImpl** source = (vCardItemImpl**)((index * 4) + *(int*)t);
            vCardItemImpl** destination;
            vCardItemImpl** allocated = destination = (vCardItemImpl**)(*(int*)((nint)((void*)t) + 4));
            bool constructed = false;
            try
            {
                if (destination == null)
                {
                    constructed = true;
                }
                else
                {
                    *(int*)destination = *(int*)source;
                    constructed = true;
                }
            }
            finally
            {
                if (!constructed)
                {
                    delete(allocated, destination);
                }
            }

            *(int*)((nint)((void*)t) + 4) = (*(int*)((nint)((void*)t) + 4) + 4);
            return;
        }

        if ((int)last == (*(int*)((nint)((void*)t) + 8)))
        {
            ItemVectorReserve(t, 1u);
        }

        vCardItemImpl** target;
        vCardItemImpl** reserved = target = ((vCardItemImpl**)(*(int*)((nint)((void*)t) + 4)));
        bool done = false;
        try
        {
            if (target == null)
            {
                done = true;
            }
            else
            {
                *(int*)target = *(int*)_Val;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(reserved, target);
            }
        }

        *(int*)((nint)((void*)t) + 4) = (*(int*)((nint)((void*)t) + 4) + 4);
    }

    /// <summary>
    /// Frees only the address pointer array, not the addresses, then zeroes the three pointers.
    /// </summary>
    internal static unsafe void AddressVectorTidy(std.AddressVector* t)
    {
        if (*(int*)t != 0)
        {
            ContainerBaseDestruct((std._Container_base0*)t);
            delete((void*)(*(int*)t));
        }

        *(int*)t = 0;
        *(int*)((nint)((void*)t) + 4) = 0;
        *(int*)((nint)((void*)t) + 8) = 0;
    }

    /// <summary>
    /// Same self-aliasing append for address pointers.
    /// </summary>
    internal static unsafe void AddressVectorPushBack(std.AddressVector* t, vCardAddressImpl** _Val)
    {
        uint last = (uint)(*(int*)((nint)((void*)t) + 4));
        bool inside = ((nuint)_Val < last) && ((uint)(*(int*)t) <= (nuint)_Val);
        if (inside)
        {
            nint index = ((nint)_Val - *(int*)t) >> 2;
            if ((int)last == (*(int*)((nint)((void*)t) + 8)))
            {
                AddressVectorReserve(t, 1u);
            }

            vCardAddressImpl** source = (vCardAddressImpl**)((index * 4) + *(int*)t);
            vCardAddressImpl** destination;
            vCardAddressImpl** allocated = destination = (vCardAddressImpl**)(*(int*)((nint)((void*)t) + 4));
            bool constructed = false;
            try
            {
                if (destination == null)
                {
                    constructed = true;
                }
                else
                {
                    *(int*)destination = *(int*)source;
                    constructed = true;
                }
            }
            finally
            {
                if (!constructed)
                {
                    delete(allocated, destination);
                }
            }

            *(int*)((nint)((void*)t) + 4) = (*(int*)((nint)((void*)t) + 4) + 4);
            return;
        }

        if ((int)last == (*(int*)((nint)((void*)t) + 8)))
        {
            AddressVectorReserve(t, 1u);
        }

        vCardAddressImpl** target;
        vCardAddressImpl** reserved = target = ((vCardAddressImpl**)(*(int*)((nint)((void*)t) + 4)));
        bool done = false;
        try
        {
            if (target == null)
            {
                done = true;
            }
            else
            {
                *(int*)target = *(int*)_Val;
                done = true;
            }
        }
        finally
        {
            if (!done)
            {
                delete(reserved, target);
            }
        }

        *(int*)((nint)((void*)t) + 4) = (*(int*)((nint)((void*)t) + 4) + 4);
    }

    internal static unsafe void ItemAllocatorDeallocate(std.ItemAllocator* t, vCardItemImpl** _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }

    internal static unsafe void AddressAllocatorDeallocate(std.AddressAllocator* t, vCardAddressImpl** _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// memmove relocation of item pointers, returning the end of the copied range.
    /// </summary>
    internal static unsafe vCardItemImpl** ItemVectorUmove(std.ItemVector* t, vCardItemImpl** _First, vCardItemImpl** _Last, vCardItemImpl** _Ptr)
    {
        uint bytes = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
        return (vCardItemImpl**)((nint)memmove(_Ptr, _First, bytes) + (int)bytes);
    }

    /// <summary>
    /// memmove relocation of address pointers, returning the end of the copied range.
    /// </summary>
    internal static unsafe vCardAddressImpl** AddressVectorUmove(std.AddressVector* t, vCardAddressImpl** _First,
        vCardAddressImpl** _Last, vCardAddressImpl** _Ptr)
    {
        uint bytes = (uint)((((nint)_Last - (nint)_First) >> 2) * 4);
        return (vCardAddressImpl**)((nint)memmove(_Ptr, _First, bytes) + (int)bytes);
    }

    /// <summary>
    /// Returns 1 when the next line continues the current one and 0 otherwise. If the find call
    /// reports a position above 0, the line begins a new entry, so the picker is rewound to hand
    /// that line out again and 0 is returned. Running out of lines also returns 0.
    /// </summary>
    internal static unsafe int PickFoldedLine(CStringLinePicker* linePicker, StdCString* szLine)
    {
        if (LinePickerPickLine(linePicker, szLine) == 0)
        {
            return 0;
        }

        if (CStringFind(szLine, ':', 0) > 0)
        {
            LinePickerRewind(linePicker);
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// Destroys every 32-byte string element with CStringDestroyRange before freeing the array,
    /// then zeroes the three pointers.
    /// </summary>
    internal static unsafe void CStringVectorTidy(std.CStringVector* t)
    {
        if (*(int*)t != 0)
        {
            ContainerBaseDestruct((std._Container_base0*)t);
            CStringDestroyRange((StdCString*)(*(int*)t), (StdCString*)(*(int*)((nint)((void*)t) + 4)),
                (std.CStringAllocator*)((nint)((void*)t) + 12), default(std._Nonscalar_ptr_iterator_tag));
            delete((void*)(*(int*)t));
        }

        *(int*)t = 0;
        *(int*)((nint)((void*)t) + 4) = 0;
        *(int*)((nint)((void*)t) + 8) = 0;
    }

    /// <summary>
    /// Writes the first-element pointer into the caller's iterator and returns it.
    /// </summary>
    internal static unsafe std.CStringIterator* CStringVectorBegin(std.CStringVector* t, std.CStringIterator* x)
    {
        *(int*)x = *(int*)t;
        return x;
    }

    /// <summary>
    /// Writes the one-past-last pointer into the caller's iterator and returns it.
    /// </summary>
    internal static unsafe std.CStringIterator* CStringVectorEnd(std.CStringVector* t, std.CStringIterator* x)
    {
        *(int*)x = *(int*)((nint)((void*)t) + 4);
        return x;
    }

    /// <summary>
    /// Elements are 32 bytes (a 28-byte wide string plus the pointer at offset 28), so position 3
    /// is first+96. There is no bounds check.
    /// </summary>
    internal static unsafe StdCString* CStringVectorAt(std.CStringVector* t, uint _Pos)
    {
        return (StdCString*)((int)(_Pos * 32) + (*(int*)t));
    }

    /// <summary>
    /// Appends a copy of a 32-byte string element. A source inside the vector is turned into an
    /// index (bytes shifted right by 5) before the reserve and re-derived afterwards, so growth
    /// cannot leave it dangling.
    /// </summary>
    internal static unsafe void CStringVectorPushBack(std.CStringVector* t, StdCString* _Val)
    {
        uint last = (uint)(*(int*)((nint)((void*)t) + 4));
        bool inside = ((nuint)_Val < last) && ((uint)(*(int*)t) <= (nuint)_Val);
        if (inside)
        {
            uint index = (uint)(((nint)_Val - *(int*)t) >> 5);
            if ((int)last == (*(int*)((nint)((void*)t) + 8)))
            {
                CStringVectorReserve(t, 1u);
            }

            CStringAllocatorConstruct((std.CStringAllocator*)((nint)((void*)t) + 12), (StdCString*)(*(int*)((nint)((void*)t) + 4)), (StdCString*)((int)(index * 32) + (*(int*)t)));
            *(int*)((nint)((void*)t) + 4) = (*(int*)((nint)((void*)t) + 4) + 32);
            return;
        }

        if ((int)last == (*(int*)((nint)((void*)t) + 8)))
        {
            CStringVectorReserve(t, 1u);
        }

        CStringConstruct((StdCString*)(*(int*)((nint)((void*)t) + 4)), _Val);
        *(int*)((nint)((void*)t) + 4) = (*(int*)((nint)((void*)t) + 4) + 32);
    }

    /// <summary>
    /// Returns the element pointer stored in the iterator.
    /// </summary>
    internal static unsafe StdCString* CStringIteratorDeref(std.CStringIterator* t)
    {
        return (StdCString*)(*(int*)t);
    }

    /// <summary>
    /// Iterators are equal only when they hold the same element address.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEqual(std.CStringConstIterator* t, std.CStringConstIterator* _Right)
    {
        return *(int*)t != *(int*)_Right;
    }

    /// <summary>
    /// Frees the wide buffer unless it is the inline 128-char buffer at offset 4.
    /// </summary>
    internal static unsafe void MultiToWideBufferDestroy(ATL.CA2WEX* t)
    {
        char* buffer = *(char**)t;
        if ((nint)buffer != (nint)t + 4)
        {
            free(buffer);
        }
    }

    /// <summary>
    /// Starts with one wide char per source byte, terminator included. On error 122 it queries the
    /// exact count, resizes and retries once; any other failure, or a failed retry, throws through
    /// ThrowLastError.
    /// </summary>
    internal static unsafe void MultiToWideBufferInit(ATL.CA2WEX* t, sbyte* psz, uint nCodePage)
    {
        if (psz == null)
        {
            *(int*)t = 0;
            return;
        }

        int sourceLength = lstrlenA(psz) + 1;
        AllocWideBuffer((char**)t, sourceLength, (char*)((nint)((void*)t) + 4), 128);
        if (MultiByteToWideChar(nCodePage, 0u, psz, sourceLength, *(char**)t, sourceLength) == 0)
        {
            if (GetLastError() == 122u)
            {
                int required = MultiByteToWideChar(nCodePage, 0u, psz, sourceLength, null, 0);
                AllocWideBuffer((char**)t, required, (char*)((nint)((void*)t) + 4), 128);
                if (MultiByteToWideChar(nCodePage, 0u, psz, sourceLength, *(char**)t, required) != 0)
                {
                    return;
                }
            }

            ThrowLastError();
        }
    }

    internal static unsafe void CStringAllocatorDeallocate(std.CStringAllocator* t, StdCString* _Ptr, uint __unnamed001)
    {
        delete((void*)_Ptr);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool WStringNotEquals(std.wstring* _Left, char* _Right)
    {
        char* end = _Right;
        if (*(ushort*)_Right != 0)
        {
            do
            {
                end++;
            }
            while (*(ushort*)end != 0);
        }

        uint length = (uint)((int)((nint)((void*)end) - (nint)((void*)_Right)) >> 1);
        return WStringCompare(_Left, 0u, (uint)(*(int*)((nint)((void*)_Left) + 16)), _Right, length) != 0;
    }

    /// <summary>
    /// Wide-char twin of AllocMultiByteBuffer: the same inline-or-heap decisions, but _recalloc and
    /// calloc use 2-byte elements.
    /// </summary>
    internal static unsafe void AllocWideBuffer(char** ppBuff, int nLength, char* pszFixedBuffer, int nFixedBufferLength)
    {
        if (ppBuff == null)
        {
            AtlThrow(-2147024809);
        }

        if (nLength < 0)
        {
            AtlThrow(-2147024809);
        }

        if (pszFixedBuffer == null)
        {
            AtlThrow(-2147024809);
        }

        uint current = (uint)(*(int*)ppBuff);
        if ((int)current != (nint)pszFixedBuffer)
        {
            if (nLength > nFixedBufferLength)
            {
                char* reallocated = (char*)_recalloc((void*)current, (uint)nLength, 2u);
                if (reallocated == null)
                {
                    AtlThrow(-2147024882);
                }

                *ppBuff = reallocated;
            }
            else
            {
                free((void*)current);
                *ppBuff = pszFixedBuffer;
            }
        }
        else if (nLength > nFixedBufferLength)
        {
            *ppBuff = (char*)calloc((uint)nLength, 2u);
        }
        else
        {
            *ppBuff = pszFixedBuffer;
        }

        if (*(int*)ppBuff == 0)
        {
            AtlThrow(-2147024882);
        }
    }

    /// <summary>
    /// Relocates string elements with the allocator stored at offset 12 of the vector, through
    /// CStringUninitializedMove.
    /// </summary>
    internal static unsafe StdCString* CStringVectorUmove(std.CStringVector* t, StdCString* _First, StdCString* _Last, StdCString* _Ptr)
    {
        return CStringUninitializedMove(_First, _Last, _Ptr, (std.CStringAllocator*)((nint)((void*)t) + 12), 0,
            default(std._Nonscalar_ptr_iterator_tag));
    }

    /// <summary>
    /// The item's parameter vector pointer is at offset 144; a null name returns 0 without
    /// searching.
    /// </summary>
    internal static unsafe int ItemHasParam(vCardItemImpl* t, char* name)
    {
        if (name == null)
        {
            return 0;
        }

        return (PairVectorFind((std.PairVector*)(*(int*)((nint)((void*)t) + 144)), name) != null) ? 1 : 0;
    }

    /// <summary>
    /// Returns whatever PairVectorJoin builds from the item's parameter vector.
    /// </summary>
    internal static unsafe char* ItemGetParams(vCardItemImpl* t)
    {
        return (char*)PairVectorJoin((std.PairVector*)(*(int*)((nint)((void*)t) + 144)));
    }

    /// <summary>
    /// Returns a pointer 512 bytes into the matching pair, or null when the name is null or not
    /// found.
    /// </summary>
    internal static unsafe char* ItemGetParam(vCardItemImpl* t, char* name)
    {
        if (name != null)
        {
            NAME_VALUE_PAIR* pair = PairVectorFind((std.PairVector*)(*(int*)((nint)((void*)t) + 144)), name);
            if (pair != null)
            {
                return (char*)((nint)((void*)pair) + 512);
            }
        }

        return null;
    }

    /// <summary>
    /// Tests the size field at offset 20, the length of the string at offset 4.
    /// </summary>
    internal static unsafe int ItemHasTypeName(vCardItemImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 20) == 0)
        {
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// Tests the size field at offset 48, the length of the string at offset 32.
    /// </summary>
    internal static unsafe int ItemHasValue(vCardItemImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 48) == 0)
        {
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// Tests the size field at offset 104, the length of the string at offset 88; ItemLacksDetail
    /// gives the opposite answer.
    /// </summary>
    internal static unsafe int ItemHasDetail(vCardItemImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 104) == 0)
        {
            return 0;
        }

        return 1;
    }

    internal static unsafe int ItemLacksDetail(vCardItemImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 104) != 0)
        {
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// Empty only when both strings, the ones whose size fields are at 196 and 224, have length 0.
    /// </summary>
    internal static unsafe int OrgIsEmpty(vCardOrgImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 196) == 0 && *(int*)((nint)((void*)t) + 224) == 0)
        {
            return 1;
        }

        return 0;
    }

    internal static unsafe int OrgHasName(vCardOrgImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 196) == 0)
        {
            return 0;
        }

        return 1;
    }

    internal static unsafe int OrgHasUnit(vCardOrgImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 224) == 0)
        {
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// Turns memcpy_s status codes into throws. 0 and 80 return normally; 12 throws the code
    /// ThrowOutOfMemory uses; 22 and 34 throw the argument code used by the buffer helpers; any
    /// other value throws a third code.
    /// </summary>
    internal static unsafe void CheckedMemCopy(void* _S1, uint _S1max, void* _S2, uint _N)
    {
        switch (memcpy_s(_S1, _S1max, _S2, _N))
        {
            case 0:
            case 80:
                return;
            case 12:
                AtlThrow(-2147024882);
                break;
            case 22:
            case 34:
                AtlThrow(-2147024809);
                break;
            default:
                AtlThrow(-2147467259);
                break;
        }
    }

    /// <summary>
    /// With nSrcLength -1 the source is measured with its terminator: "abc" gives 4. The result of
    /// wmemcpy_s is mapped to throws the same way as in CheckedMemCopy.
    /// </summary>
    internal static unsafe void CheckedCharCopy(char* pszDest, int nDestLength, char* pszSrc, int nSrcLength)
    {
        if (nSrcLength == -1)
        {
            char* end = pszSrc;
            if (*(ushort*)pszSrc != 0)
            {
                do
                {
                    end++;
                }
                while (*(ushort*)end != 0);
            }

            nSrcLength = (int)(((nint)((void*)end) - (nint)((void*)pszSrc)) >> 1) + 1;
        }

        switch (wmemcpy_s(pszDest, (uint)nDestLength, pszSrc, (uint)nSrcLength))
        {
            case 0:
            case 80:
                return;
            case 12:
                AtlThrow(-2147024882);
                break;
            case 22:
            case 34:
                AtlThrow(-2147024809);
                break;
            default:
                AtlThrow(-2147467259);
                break;
        }
    }

    internal static unsafe void GdiplusFree(void* in_pVoid)
    {
        GdipFree(in_pVoid);
    }

    /// <summary>
    /// Deletes the native graphics object whose pointer is at offset 0.
    /// </summary>
    internal static unsafe void GraphicsDestroy(Gdiplus.Graphics* t)
    {
        GdipDeleteGraphics((Gdiplus.GpGraphics*)(*(int*)t));
    }

    /// <summary>
    /// The native image pointer is read from offset 4 of the image wrapper, and a null wrapper
    /// passes null. A failed draw stores its status at offset 4 of the graphics wrapper and returns
    /// it; success leaves that field alone.
    /// </summary>
    internal static unsafe Gdiplus.Status GraphicsDrawImage(Gdiplus.Graphics* t, Gdiplus.Image* image, int x, int y)
    {
        Gdiplus.GpImage* nativeImage;
        if (image != null)
        {
            nativeImage = (Gdiplus.GpImage*)(*(int*)((nint)((void*)image) + 4));
        }
        else
        {
            nativeImage = null;
        }

        Gdiplus.Status result;
        Gdiplus.Status status = GdipDrawImageI((Gdiplus.GpGraphics*)(*(int*)t), nativeImage, x, y);
        if (status != Gdiplus.Status.Ok)
        {
            *(int*)((nint)((void*)t) + 4) = (int)status;
            result = status;
        }
        else
        {
            result = Gdiplus.Status.Ok;
        }

        return result;
    }

    /// <summary>
    /// A failed call stores its status at offset 8 of the image wrapper, where it stays until
    /// another failure overwrites it.
    /// </summary>
    internal static unsafe Gdiplus.Status ImageGetPalette(Gdiplus.Image* t, Gdiplus.ColorPalette* palette, int size)
    {
        Gdiplus.Status result;
        Gdiplus.Status status = GdipGetImagePalette((Gdiplus.GpImage*)(*(int*)((nint)((void*)t) + 4)), palette, size);
        if (status != Gdiplus.Status.Ok)
        {
            *(int*)((nint)((void*)t) + 8) = (int)status;
            result = status;
        }
        else
        {
            result = Gdiplus.Status.Ok;
        }

        return result;
    }

    /// <summary>
    /// Locks the bitmap whose native pointer is at offset 4, recording any failure status at offset
    /// 8.
    /// </summary>
    internal static unsafe Gdiplus.Status BitmapLockBits(Gdiplus.Bitmap* t, Gdiplus.Rect* rect, uint flags, int format, Gdiplus.BitmapData* lockedBitmapData)
    {
        Gdiplus.Status result;
        Gdiplus.Status status = GdipBitmapLockBits((Gdiplus.GpBitmap*)(*(int*)((nint)((void*)t) + 4)), rect, flags, format, lockedBitmapData);
        if (status != Gdiplus.Status.Ok)
        {
            *(int*)((nint)((void*)t) + 8) = (int)status;
            result = status;
        }
        else
        {
            result = Gdiplus.Status.Ok;
        }

        return result;
    }

    /// <summary>
    /// Takes a device context from one of four 4-byte cache slots. InterlockedExchange empties each
    /// slot as it is read, so two threads never get the same context. When all four slots are
    /// empty, a new context compatible with the screen is created.
    /// </summary>
    internal static unsafe HDC__* DCCacheGetDC(ATL.CImage.CDCCache* t)
    {
        ATL.CImage.CDCCache* slot = t;
        int index = 0;
        do
        {
            HDC__* cached = (HDC__*)InterlockedExchange((int*)slot, 0);
            if (cached != null)
            {
                return cached;
            }

            index++;
            slot = (ATL.CImage.CDCCache*)((nint)((void*)slot) + 4);
        }
        while (index < 4);

        return CreateCompatibleDC(null);
    }

    /// <summary>
    /// Does nothing when no bitmap is held. Otherwise the handle, bits pointer, size, pitch and
    /// flag fields are cleared and the two fields at 32 and 36 set to -1 before the bitmap is
    /// deleted, leaving the object empty.
    /// </summary>
    internal static unsafe void CImageDestroy(ATL.CImage* t)
    {
        uint bitmap = (uint)(*(int*)((nint)((void*)t) + 4));
        if (bitmap != 0)
        {
            *(int*)((nint)((void*)t) + 4) = 0;
            *(int*)((nint)((void*)t) + 8) = 0;
            *(int*)((nint)((void*)t) + 12) = 0;
            *(int*)((nint)((void*)t) + 16) = 0;
            *(int*)((nint)((void*)t) + 24) = 0;
            *(int*)((nint)((void*)t) + 20) = 0;
            *(int*)((nint)((void*)t) + 32) = -1;
            *(int*)((nint)((void*)t) + 36) = -1;
            *(sbyte*)((nint)((void*)t) + 29) = 0;
            *(sbyte*)((nint)((void*)t) + 28) = 0;
            DeleteObject((void*)bitmap);
        }
    }

    /// <summary>
    /// Returns the bits pointer stored at offset 8; it is 0 once CImageDestroy has run.
    /// </summary>
    internal static unsafe void* CImageGetBits(ATL.CImage* t)
    {
        return (void*)(*(int*)((nint)((void*)t) + 8));
    }

    internal static unsafe int CImageGetHeight(ATL.CImage* t)
    {
        return *(int*)((nint)((void*)t) + 16);
    }

    internal static unsafe int CImageGetPitch(ATL.CImage* t)
    {
        return *(int*)((nint)((void*)t) + 20);
    }

    internal static unsafe int CImageGetWidth(ATL.CImage* t)
    {
        return *(int*)((nint)((void*)t) + 12);
    }

    /// <summary>
    /// True only when the fields at 180 and 184 are both non-zero and the field at 188 is above
    /// zero.
    /// </summary>
    internal static unsafe int PhotoHasData(vCardPhotoImpl* t)
    {
        if (*(int*)((nint)((void*)t) + 180) != 0 && *(int*)((nint)((void*)t) + 184) != 0 && (uint)
            (*(int*)((nint)((void*)t) + 188)) > 0)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Prepends an 8-byte node header: a 100-byte request mallocs 108 bytes and returns node+8. The
    /// node is pushed onto the list whose head is at offset 0 of t. A request within 8 of
    /// uint.MaxValue throws, while a malloc failure returns null without throwing.
    /// </summary>
    internal static unsafe void* SafeAllocate(ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager* t, uint nRequestedSize)
    {
        uint size = default;
        if (uint.MaxValue - (nRequestedSize) >= 8u)
        {
            size = nRequestedSize + 8u;
        }
        else
        {
            AtlThrow(-2147024362);
        }

        ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager.CAtlSafeAllocBufferNode* node =
            (ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager.CAtlSafeAllocBufferNode*)malloc(size);
        if (node == null)
        {
            return null;
        }

        *(int*)node = *(int*)t;
        *(int*)t = (int)node;
        return (void*)((nint)((void*)node) + 8);
    }

    /// <summary>
    /// The string's header sits 16 bytes before its chars, with the length at +4, the allocated
    /// length at +8 and the reference count at +12. (1 - refs) | (alloc - min) is negative when the
    /// data is shared or too small: with refs 1, alloc 10 and min 20 it gives 0 | -10, so a write
    /// is prepared first.
    /// </summary>
    internal static unsafe char* AtlStringGetBuffer(ATL.CSimpleStringT* t, int nMinBufferLength)
    {
        if (nMinBufferLength < 0)
        {
            AtlThrow(-2147024809);
        }

        ATL.CStringData* data = (ATL.CStringData*)(*(int*)t - 16);
        if ((1 - (*(int*)((nint)((void*)data) + 12)) | (*(int*)((nint)((void*)data) + 8) - nMinBufferLength)) < 0)
        {
            AtlStringPrepareWrite(t, nMinBufferLength);
        }

        return (char*)(*(int*)t);
    }

    /// <summary>
    /// Never shrinks below the current length. Shared data is forked into a private copy; otherwise
    /// a buffer that is too small grows by half its size, or by 1048576 once above 1073741824.
    /// Example: alloc 100 with a need of 120 grows to 150, and a need of 200 jumps straight to 200.
    /// </summary>
    internal static unsafe void AtlStringPrepareWrite(ATL.CSimpleStringT* t, int nLength)
    {
        ATL.CStringData* data = (ATL.CStringData*)(*(int*)t - 16);
        int currentLength = *(int*)((nint)((void*)data) + 4);
        if (currentLength > nLength)
        {
            nLength = currentLength;
        }

        if (*(int*)((nint)((void*)data) + 12) > 1)
        {
            AtlStringFork(t, nLength);
            return;
        }

        int allocated = *(int*)((nint)((void*)data) + 8);
        if (allocated < nLength)
        {
            int newLength = allocated;
            if (newLength > 1073741824)
                newLength += 1048576;
            else
                newLength += newLength / 2;
            if (newLength < nLength)
            {
                newLength = nLength;
            }

            AtlStringReallocate(t, newLength);
        }
    }

    /// <summary>
    /// Adds only when the sum fits in 32 bits: 4294967290 + 10 returns the overflow code and leaves
    /// *ptResult untouched, while 5 + 10 stores 15 and returns 0.
    /// </summary>
    internal static unsafe int AtlAdd(uint* ptResult, uint tLeft, uint tRight)
    {
        if (uint.MaxValue - tLeft < tRight)
        {
            return -2147024362;
        }

        *ptResult = tLeft + tRight;
        return 0;
    }

    /// <summary>
    /// Walks all 16 bytes and returns 1 only if every one matches. A byte where the left side is
    /// greater or smaller ends the walk with 0. remaining counts the bytes still to check, so
    /// reaching 1 means byte 15 has just matched.
    /// </summary>
    internal static unsafe int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)
    {
        uint remaining = 16;
        _GUID* current = rguid2;
        byte left = *(byte*)rguid1;
        byte right = *(byte*)rguid2;
        if (left >= right)
        {
            int offset = (int)((nint)rguid1 - (nint)rguid2);
            while (left <= right)
            {
                if (remaining == 1)
                {
                    return 1;
                }

                remaining--;
                current = (_GUID*)((nint)((void*)current) + 1);
                left = *(byte*)(offset + (nint)((void*)current));
                right = *(byte*)current;
                if (left < right)
                {
                    break;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Null or empty input gives string.Empty rather than null; otherwise the chars up to the
    /// terminator are copied into a managed string.
    /// </summary>
    internal static unsafe string PointerToClrString(char* nativeString)
    {
        if (nativeString != null)
        {
            char* end = nativeString;
            if (*(ushort*)nativeString != 0)
            {
                do
                {
                    end++;
                }
                while (*(ushort*)end != 0);
            }

            if ((((nint)end - (nint)nativeString) >> 1) != 0)
            {
                return new string(nativeString);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// True only for a non-null pointer whose first char is not the terminator.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NativeStringNotEmpty(char* nativeString)
    {
        bool result;
        if (nativeString != null)
        {
            char* end = nativeString;
            if (*(ushort*)nativeString != 0)
            {
                do
                {
                    end++;
                }
                while (*(ushort*)end != 0);
            }

            result = (((nint)end - (nint)nativeString) >> 1) > 0;
        }
        else
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// The window object's address is stored in the window's long value at index -21, and its own
    /// handle sits at offset 0. Either one missing makes the call do nothing.
    /// </summary>
    internal static unsafe void WOShowImageDisplayWnd(HWND__* hwnd, [MarshalAs(UnmanagedType.U1)] bool show)
    {
        ImageDisplayWnd* window = (ImageDisplayWnd*)GetWindowLongW(hwnd, -21);
        if (window != null)
        {
            uint handle = (uint)(*(int*)window);
            if (handle != 0)
            {
                ShowWindow((HWND__*)handle, show ? 1 : 0);
            }
        }
    }

    /// <summary>
    /// Copies the path into the 516-byte buffer at offsets 4..520. At most 257 chars plus the
    /// terminator fit; a longer path is cut off and then emptied instead of left unterminated.
    /// Message 1025 is then posted to the window, which happens even after the path was emptied.
    /// </summary>
    internal static unsafe void WOSetImagePath(HWND__* hwnd, char* imagePath)
    {
        ImageDisplayWnd* window = (ImageDisplayWnd*)GetWindowLongW(hwnd, -21);
        if (window != null && *(int*)window != 0)
        {
            char* source = imagePath;
            char* destination = (char*)((nint)((void*)window) + 4);
            char value;
            do
            {
                value = *source;
                *destination = value;
                source++;
                destination++;
            }
            while (value != '\0' && destination < (char*)((nint)((void*)window) + 520));
            if (value != '\0')
            {
                *(char*)((nint)((void*)window) + 4) = '\0';
            }

            PostMessageW((HWND__*)(*(int*)window), 1025u, 0u, 0);
        }
    }

    /// <summary>
    /// Destroys the child window whose handle is stored at offset 0 of the object attached to hwnd,
    /// if both exist.
    /// </summary>
    internal static unsafe void WODestroyImageDisplayWnd(HWND__* hwnd)
    {
        ImageDisplayWnd* window = (ImageDisplayWnd*)GetWindowLongW(hwnd, -21);
        if (window != null)
        {
            uint handle = (uint)(*(int*)window);
            if (handle != 0)
            {
                DestroyWindow((HWND__*)handle);
            }
        }
    }

    /// <summary>
    /// The zoom factor at offset 520 grows in steps that widen with scale: +0.2 below 1, +0.5 below
    /// 3, else +1. So 0.9 becomes 1.1 and 2.8 becomes 3.3. The two sizes at 536 and 528 go to
    /// SetZoom, and the whole client area is invalidated.
    /// </summary>
    internal static unsafe void ZoomIn(ImageDisplayWnd* t)
    {
        double zoom;
        if (*(double*)((nint)((void*)t) + 520) < 1.0)
        {
            zoom = *(double*)((nint)((void*)t) + 520) + 0.2;
        }
        else if (*(double*)((nint)((void*)t) + 520) < 3.0)
        {
            zoom = *(double*)((nint)((void*)t) + 520) + 0.5;
        }
        else
        {
            zoom = *(double*)((nint)((void*)t) + 520) + 1.0;
        }

        SetZoom(t, *(tagSIZE*)((nint)((void*)t) + 536), *(tagSIZE*)((nint)((void*)t) + 528), zoom);
        InvalidateRect((HWND__*)(*(int*)t), null, 1);
    }

    /// <summary>
    /// Mirror of ZoomIn with an extra small step: -0.05 below 0.2, -0.2 below 1, -0.5 below 3, else
    /// -1. A result at or below 1E-09 is rejected and nothing changes: 0.2 is not below 0.2, so it
    /// falls to 0.0 and stays 0.2.
    /// </summary>
    internal static unsafe void ZoomOut(ImageDisplayWnd* t)
    {
        double zoom;
        if (*(double*)((nint)((void*)t) + 520) < 0.2)
        {
            zoom = *(double*)((nint)((void*)t) + 520) - 0.05;
        }
        else if (*(double*)((nint)((void*)t) + 520) < 1.0)
        {
            zoom = *(double*)((nint)((void*)t) + 520) - 0.2;
        }
        else if (*(double*)((nint)((void*)t) + 520) < 3.0)
        {
            zoom = *(double*)((nint)((void*)t) + 520) - 0.5;
        }
        else
        {
            zoom = *(double*)((nint)((void*)t) + 520) - 1.0;
        }

        if (!(zoom <= 1E-09))
        {
            SetZoom(t, *(tagSIZE*)((nint)((void*)t) + 536), *(tagSIZE*)((nint)((void*)t) + 528), zoom);
            InvalidateRect((HWND__*)(*(int*)t), null, 1);
        }
    }

    /// <summary>
    /// On message 1 it sends message 1127 to the dialog with wParam 1 and the caller's lpData; it
    /// returns 0 for every message.
    /// </summary>
    internal static unsafe int _SHBrowseForFolderCallbackProc(HWND__* hwnd, uint uMsg, int lParam, int lpData)
    {
        if (uMsg == 1)
        {
            SendMessageW(hwnd, 1127u, 1u, lpData);
        }

        return 0;
    }

    /// <summary>
    /// Allowed when no DllMain reason has been recorded (uint.MaxValue) or when a vcclrit reason
    /// has been recorded. Otherwise it is refused while the DllMain reason is 0 or 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsManagedStartupAllowed()
    {
        if (__native_dllmain_reason == uint.MaxValue)
        {
            return true;
        }

        if (__native_vcclrit_reason != uint.MaxValue)
        {
            return true;
        }

        return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
    }

    /// <summary>
    /// Wraps both the original load failure and the exception raised while cleaning up after it, so
    /// neither is lost.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    /// <summary>
    /// Rebuilds the managed Guid field by field: the 4-byte value at 0, the two 2-byte values at 4
    /// and 6, then the eight single bytes at 8 through 15.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Guid ToManagedGuid(_GUID* guid)
    {
        return new Guid((uint)(*(int*)guid), *(ushort*)((nint)((void*)guid) + 4), *(ushort*)((nint)((void*)guid) + 6), *(byte*)((nint)((void*)guid) + 8), *(byte*)((nint)((void*)guid) + 9), *(byte*)((nint)((void*)guid) + 10), *(byte*)((nint)((void*)guid) + 11), *(byte*)((nint)((void*)guid) + 12), *(byte*)((nint)((void*)guid) + 13), *(byte*)((nint)((void*)guid) + 14), *(byte*)((nint)((void*)guid) + 15));
    }

    /// <summary>
    /// Does no work and returns 0.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static int DefaultDomainCallback(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when per-process parts exist but have not run, or when native initializers exist, have
    /// not run, and native startup is still uninitialized.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        if (HasPerProcessParts() && !perProcessInitialized || HasNativeInitializers() && !nativeInitialized && __native_startup_state == __enative_startup_state.__uninitialized)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each Reset method returns one static flag or state to its starting value; none touches the
    /// lock or the exit lists.
    /// </summary>
    internal static void ResetInitialized()
    {
        initialized = 0;
    }

    internal static void ResetUninitialized()
    {
        uninitialized = 0;
    }

    internal static void ResetDefaultDomainFlag()
    {
        isDefaultDomain = false;
    }

    internal static void ResetPerProcessInitState()
    {
        perProcessInitState = CrtImplementationDetails.Progress.State.Uninitialized;
    }

    internal static void ResetNativeInitState()
    {
        nativeInitState = CrtImplementationDetails.Progress.State.Uninitialized;
    }

    internal static void ResetPerAppDomainInitState()
    {
        perAppDomainInitState = CrtImplementationDetails.Progress.State.Uninitialized;
    }

    internal static void ResetVtablesInitState()
    {
        vtablesInitState = CrtImplementationDetails.Progress.State.Uninitialized;
    }

    /// <summary>
    /// The message stored in the gcroot is replaced before the default-domain callback runs, so a
    /// failure there is reported with this message.
    /// </summary>
    [SecurityCritical]
    internal unsafe static void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* t)
    {
        GcRootAssign((gcroot*)t, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        RunDefaultDomainCallback();
    }

    /// <summary>
    /// Records this step's failure message, then hooks DomainUnload into the module uninitializer's
    /// unload events.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void InitializeUninitializer(CrtImplementationDetails.LanguageSupport* t)
    {
        GcRootAssign((gcroot*)t, "The C++ module failed to load during registration for the unload events.\n");
        EventHandler handler = new EventHandler(DomainUnload);
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Runs the per-appdomain exit callbacks.
    /// </summary>
    [SecurityCritical]
    internal static void RunAppExitCallbacks()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Order matters: exit callbacks run first, the per-process flag is cleared, and native
    /// teardown (_cexit plus a reset of the startup state) runs only if the native runtime was
    /// started. The native-initialized flag is cleared last.
    /// </summary>
    [SecurityCritical]
    internal unsafe static int UninitializeDefaultDomainCallback(void* cookie)
    {
        _exit_callback();
        perProcessInitialized = false;
        if (nativeRuntimeStarted)
        {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            nativeRuntimeStarted = false;
        }

        nativeInitialized = false;
        return 0;
    }

    /// <summary>
    /// Works only after initialization, and only for the first call, guarded by the exchange on
    /// uninitialized. It decrements the appdomain count, runs this domain's exit callbacks, and
    /// tears down the default domain only when this was the last domain.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    internal static void DomainUnload(object source, EventArgs arguments)
    {
        if (initialized != 0 && Interlocked.Exchange(ref uninitialized, 1) == 0)
        {
            bool lastDomain = Interlocked.Decrement(ref appDomainCount) == 0;
            _app_exit_callback();
            if (lastDomain)
            {
                RunUninitializeDefaultDomainCallback();
            }
        }
    }

    /// <summary>
    /// Undoes the count increment made by LanguageSupportInitialize and runs the same exit path as
    /// DomainUnload. Any exception thrown along the way is rethrown together with innerException.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void Cleanup(CrtImplementationDetails.LanguageSupport* t, Exception innerException)
    {
        try
        {
            bool lastDomain = Interlocked.Decrement(ref appDomainCount) == 0;
            RunAppExitCallbacks();
            if (lastDomain)
            {
                RunUninitializeDefaultDomainCallback();
            }
        }
        catch (Exception nestedException)
        {
            ThrowNestedModuleLoadException(innerException, nestedException);
        }
        catch
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    /// <summary>
    /// Allocates the GC handle that holds the current failure message.
    /// </summary>
    [SecurityCritical]
    internal unsafe static CrtImplementationDetails.LanguageSupport* LanguageSupportConstruct(CrtImplementationDetails.LanguageSupport* t)
    {
        GcRootConstruct((gcroot*)t);
        return t;
    }

    /// <summary>
    /// Frees the message handle and zeroes the stored value.
    /// </summary>
    [SecurityCritical]
    internal unsafe static void LanguageSupportDestroy(CrtImplementationDetails.LanguageSupport* t)
    {
        GcRootDestroy((gcroot*)t);
    }

    /// <summary>
    /// Startup entry point. Each step stores its own failure message in the gcroot, so a
    /// ModuleLoadException carries the message of the last step that started. The count increment
    /// sits in a constrained finally block so it cannot be interrupted, which keeps `registered` in
    /// step with the counter. Cleanup runs only when that increment has happened.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal unsafe static void LanguageSupportInitialize(CrtImplementationDetails.LanguageSupport* t)
    {
        bool registered = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            GcRootAssign((gcroot*)t, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref appDomainCount);
                registered = true;
            }

            InitializeModule(t);
        }
        catch (Exception ex)
        {
            if (registered)
            {
                Cleanup(t, ex);
            }

            throw new CrtImplementationDetails.ModuleLoadException(GcRootGet((gcroot*)t), ex);
        }
        catch
        {
            if (registered)
            {
                Cleanup(t, null);
            }

            throw new CrtImplementationDetails.ModuleLoadException(GcRootGet((gcroot*)t), null);
        }
    }

    /// <summary>
    /// Allocates a GCHandle with a null target and stores its value as a 4-byte int at t.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal unsafe static gcroot* GcRootConstruct(gcroot* t)
    {
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(int*)t = (int)handle.ToPointer();
        return t;
    }

    /// <summary>
    /// Rebuilds the GCHandle from the stored int, frees it and zeroes the slot. It must run only
    /// once per GcRootConstruct.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void GcRootDestroy(gcroot* t)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)t);
        handle.Free();
        *(int*)t = 0;
    }

    /// <summary>
    /// Points the existing handle at a new string; no new handle is allocated.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static gcroot* GcRootAssign(gcroot* t, string value)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)t);
        handle.Target = value;
        return t;
    }

    /// <summary>
    /// Reads back the handle's target as a string; the caller relies on GcRootAssign having stored
    /// one.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static string GcRootGet(gcroot* t)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)t);
        return (string)handle.Target;
    }

    /// <summary>
    /// Returns the handle boxed as a ValueType, or null when lockHandle is null.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static ValueType GetLockHandle()
    {
        if (lockHandle != null)
        {
            IntPtr address = new IntPtr(lockHandle);
            return GCHandle.FromIntPtr(address);
        }

        return null;
    }

    /// <summary>
    /// True whenever GetLockObject returns a non-null object.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool LockObjectExists()
    {
        if (GetLockObject() == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// When no lock object exists, a new one is created and the count reset to 0 first, so the
    /// first caller leaves the count at 1.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void AddLockRef()
    {
        if (!LockObjectExists())
        {
            lockHandle = null;
            SetLockObject(new object());
            lockRefCount = 0;
        }
        lockRefCount++;
    }

    /// <summary>
    /// Takes the monitor only if a lock object exists, and reports whether it did, so callers can
    /// skip the matching ExitLock.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnterLock()
    {
        bool result = false;
        if (LockObjectExists())
        {
            Monitor.Enter(GetLockObject());
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Releases the monitor if a lock object exists; it must follow a successful EnterLock on the
    /// same thread.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ExitLock()
    {
        bool result = false;
        if (LockObjectExists())
        {
            Monitor.Exit(GetLockObject());
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Adds a reference, creating the lock object if needed, and reports whether the object now
    /// exists.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitializeLock()
    {
        AddLockRef();
        return LockObjectExists();
    }

    /// <summary>
    /// Must pair with AddLockRef: the object is freed exactly when the count falls back to 0.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ReleaseLockRef()
    {
        lockRefCount--;
        if (lockRefCount == 0)
        {
            FreeLockObject();
        }
    }

    /// <summary>
    /// Appends func to an encoded exit list under the lock and returns 0 on success, or -1 for a
    /// null func, a missing lock or running out of memory. The list is full when used entries reach
    /// *__pexit_list_size: 32 entries in 128 bytes grow by min(size, 2048 bytes), to 256 bytes and
    /// 64 entries. If that reallocation fails, a 16-byte, 4-entry growth is tried instead.
    /// </summary>
    [SecurityCritical]
    internal unsafe static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, void** __ponexitend_e, void** __ponexitbegin_e)
    {
        delegate*<void> registered = null;
        if (func == null)
        {
            return -1;
        }

        if (EnterLock())
        {
            try
            {
                try
                {
                    void* begin = DecodePointer(*__ponexitbegin_e);
                    void* end = DecodePointer(*__ponexitend_e);
                    int usedBytes = (int)((nint)end - (nint)begin);
                    if (*__pexit_list_size - 1 < ((uint)usedBytes >> 2))
                    {
                        try
                        {
                            uint sizeBytes = *__pexit_list_size * 4;
                            uint growBytes = (sizeBytes < 2048u) ? sizeBytes : 2048u;
                            IntPtr reallocated = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr((int)(sizeBytes + growBytes)));
                            end = (void*)((nint)reallocated.ToPointer() + usedBytes);
                            begin = reallocated.ToPointer();
                            uint oldSize = *__pexit_list_size;
                            uint increment = (512u < oldSize) ? 512u : oldSize;
                            *__pexit_list_size = oldSize + increment;
                        }
                        catch (OutOfMemoryException)
                        {
                            IntPtr reallocated = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr((int)(*__pexit_list_size * 4 + 16)));
                            // end is rebased on the new block by keeping its offset from the old
                            // begin.
                            end = (void*)((nint)reallocated.ToPointer() - (nint)begin + (nint)end);
                            begin = reallocated.ToPointer();
                            *__pexit_list_size = *__pexit_list_size + 4;
                        }
                    }

                    *(delegate*<void>*)end = func;
                    end = (void*)((nint)end + 4);
                    registered = func;
                    *__ponexitbegin_e = EncodePointer(begin);
                    *__ponexitend_e = EncodePointer(end);
                }
                catch (OutOfMemoryException)
                {
                }
            }
            finally
            {
                ExitLock();
            }

            if (registered != null)
            {
                return 0;
            }
        }

        return -1;
    }

    /// <summary>
    /// Creates the lock and a 128-byte, 32-entry exit list with begin equal to end. It returns 0
    /// without allocating if the lock cannot be created.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static int _initatexit_m()
    {
        int result = 0;
        if (InitializeLock())
        {
            IntPtr hglobal = Marshal.AllocHGlobal(128);
            __onexitbegin_m = EncodePointer(hglobal.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size_m = 32u;
            result = 1;
        }

        return result;
    }

    /// <summary>
    /// Same setup for the per-appdomain list, but it returns 1 even when the lock could not be
    /// created and no list was allocated.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static int _initatexit_app_domain()
    {
        if (InitializeLock())
        {
            IntPtr hglobal = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = EncodePointer(hglobal.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }

        return 1;
    }

    /// <summary>
    /// Handle of the module that contains ThisModule, used to resolve method tokens.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle ThisModuleHandle()
    {
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the pointer's numeric value as a method token of this module, resolves it to a method
    /// handle, and returns that method's native entry point.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static delegate*<void*> ResolveMethodToken(delegate*<void*> methodToken)
    {
        ModuleHandle module = ThisModuleHandle();
        RuntimeMethodHandle method = module.ResolveMethodHandle((int)(nint)(void*)methodToken);
        IntPtr functionPointer = method.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
