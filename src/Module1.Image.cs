/*
 * Runs a child window that shows one image at a zoom and keeps its state in a 568-byte block,
 * stored in the -21 long of both the window and its parent. WOCreateImageDisplayWnd makes both.
 * The window procedure sends loading to ImageDisplayWndLoad and painting to ImageDisplayWndPaint,
 * sends sizing and wheel turns to SetZoom, ZoomIn and ZoomOut, and frees the block on destroy. The
 * block holds the window at 0, the path at 4, the zoom at 520, the image size at 528, the client
 * size at 536, the GDI+ image at 544, the laid-out rectangle at 548 and the parent at 564.
 */
using System;
using System.Runtime.InteropServices;

// The image window: its creation, its window procedure and the layout of its zoom (SetZoom).
internal partial class Module1
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal unsafe delegate int WindowProc(HWND__* hwnd, uint message, uint wParam, int lParam);

    /// <summary>
    /// Kept in a static field so the function pointer given to the class stays callable.
    /// </summary>
    internal static WindowProc ImageDisplayWndProcDelegate;

    internal static ushort ImageDisplayWndClass;

    internal static uint GdiplusToken;

    // Sets the zoom and lays the image out for it; the zoomed image is centred in the client area.
    internal static unsafe void SetZoom(ImageDisplayWnd* t, tagSIZE clientSize, tagSIZE imageSize, double zoom)
    {
        *(double*)((nint)((void*)t) + 520) = zoom;
        // Sizes are truncated toward zero. Example: a 64x48 image at zoom 6 in a 320x240 client is
        // 384x288, placed at -32,-24, so the paint crops 32 columns and 24 rows from each side.
        int width = (int)(imageSize.cx * zoom);
        int height = (int)(imageSize.cy * zoom);
        *(int*)((nint)((void*)t) + 548) = (clientSize.cx - width) / 2;
        *(int*)((nint)((void*)t) + 552) = (clientSize.cy - height) / 2;
        *(int*)((nint)((void*)t) + 556) = width;
        *(int*)((nint)((void*)t) + 560) = height;
    }

    internal static unsafe HWND__* WOCreateImageDisplayWnd(HWND__* hwndParent)
    {
        ImageDisplayWnd* window = (ImageDisplayWnd*)@new(568u);
        if (window == null)
        {
            return null;
        }

        HINSTANCE__* instance = GetModuleHandleW(null);
        HWND__* hwnd;
        tagRECT rect;
        // The child covers the parent's client area, whose size also seeds the client size at 536.
        GetClientRect(hwndParent, &rect);
        fixed (char* className = "ImageDisplayWnd")
        {
            if (ImageDisplayWndClass == 0)
            {
                ImageDisplayWndProcDelegate = ImageDisplayWndProc;
                tagWNDCLASSW windowClass = default;
                windowClass.lpfnWndProc = (void*)Marshal.GetFunctionPointerForDelegate(ImageDisplayWndProcDelegate);
                windowClass.hInstance = instance;
                windowClass.hbrBackground = (void*)6;
                windowClass.lpszClassName = className;
                ImageDisplayWndClass = RegisterClassW(&windowClass);
            }

            // During creation the -21 long is still 0, so messages sent now fall through to
            // DefWindowProcW in ImageDisplayWndProc.
            hwnd = CreateWindowExW(0u, className, null, 1342177280u, 0, 0, rect.right, rect.bottom, hwndParent, null, instance, null);
        }

        if (hwnd == null)
        {
            delete(window);
            return null;
        }

        *(int*)window = (int)hwnd;
        *(double*)((nint)((void*)window) + 520) = 1.0;
        *(int*)((nint)((void*)window) + 536) = rect.right;
        *(int*)((nint)((void*)window) + 540) = rect.bottom;
        *(int*)((nint)((void*)window) + 564) = (int)hwndParent;
        // Callers holding only the parent, as the example does, reach the block through the
        // parent's long.
        SetWindowLongW(hwnd, -21, (int)window);
        SetWindowLongW(hwndParent, -21, (int)window);
        return hwnd;
    }

    internal static unsafe int ImageDisplayWndProc(HWND__* hwnd, uint message, uint wParam, int lParam)
    {
        ImageDisplayWnd* t = (ImageDisplayWnd*)GetWindowLongW(hwnd, -21);
        if (t == null)
        {
            return DefWindowProcW(hwnd, message, wParam, lParam);
        }

        switch (message)
        {
            case 1025u:
                ImageDisplayWndLoad(t);
                return 0;
            case 15u:
                ImageDisplayWndPaint(t);
                return 0;
            // WM_SIZE: lParam carries the new client width in its low word and the height in its
            // high word. The layout is redone at the current zoom, so the image stays centred.
            case 5u:
                *(int*)((nint)((void*)t) + 536) = lParam & 0xFFFF;
                *(int*)((nint)((void*)t) + 540) = (lParam >> 16) & 0xFFFF;
                SetZoom(t, *(tagSIZE*)((nint)((void*)t) + 536), *(tagSIZE*)((nint)((void*)t) + 528), *(double*)((nint)((void*)t) + 520));
                InvalidateRect(hwnd, null, 1);
                return 0;
            // WM_MOUSEWHEEL: the high word of wParam is the signed wheel delta; up zooms in, down
            // zooms out and zero does nothing.
            case 522u:
                if ((short)(wParam >> 16) > 0)
                {
                    ZoomIn(t);
                }
                else if ((short)(wParam >> 16) < 0)
                {
                    ZoomOut(t);
                }

                return 0;
            // WM_DESTROY: the GDI+ image is released and both longs are cleared before the block
            // is freed, so no lookup reaches freed memory.
            case 2u:
                if (*(int*)((nint)((void*)t) + 544) != 0)
                {
                    GdipDisposeImage((Gdiplus.GpImage*)(*(int*)((nint)((void*)t) + 544)));
                }

                SetWindowLongW((HWND__*)(*(int*)((nint)((void*)t) + 564)), -21, 0);
                SetWindowLongW(hwnd, -21, 0);
                delete(t);
                return 0;
        }

        return DefWindowProcW(hwnd, message, wParam, lParam);
    }

    // WM_USER + 1: loads the image at the path (the one before it is let go) and fits the zoom to the
    // window; a path that is no image leaves the window empty at its zoom.
    internal static unsafe void ImageDisplayWndLoad(ImageDisplayWnd* t)
    {
        // GDI+ starts on the first load. A failed start leaves the token 0, and the start is tried
        // again next time.
        if (GdiplusToken == 0)
        {
            Gdiplus.GdiplusStartupInput input = default;
            input.GdiplusVersion = 1u;
            uint token;
            if (GdiplusStartup(&token, &input, null) == Gdiplus.Status.Ok)
            {
                GdiplusToken = token;
            }
        }

        // The old image is released and the size zeroed first, so a failed load leaves no image
        // and a 0x0 layout at the previous zoom.
        if (*(int*)((nint)((void*)t) + 544) != 0)
        {
            GdipDisposeImage((Gdiplus.GpImage*)(*(int*)((nint)((void*)t) + 544)));
        }

        *(int*)((nint)((void*)t) + 544) = 0;
        *(int*)((nint)((void*)t) + 528) = 0;
        *(int*)((nint)((void*)t) + 532) = 0;
        double zoom = *(double*)((nint)((void*)t) + 520);
        Gdiplus.GpImage* image;
        uint width;
        uint height;
        if (GdipLoadImageFromFile((char*)((nint)((void*)t) + 4), &image) == Gdiplus.Status.Ok)
        {
            GdipGetImageWidth(image, &width);
            GdipGetImageHeight(image, &height);
            *(int*)((nint)((void*)t) + 544) = (int)image;
            *(int*)((nint)((void*)t) + 528) = (int)width;
            *(int*)((nint)((void*)t) + 532) = (int)height;
            // Fits the whole image. A 64x48 image in a 320x240 client gives min(5, 5) = 5; in
            // 320x100 it gives min(5, 2.08) = 2.08, so the height limits.
            zoom = Math.Min(*(int*)((nint)((void*)t) + 536) / (double)width, *(int*)((nint)((void*)t) + 540) / (double)height);
        }

        SetZoom(t, *(tagSIZE*)((nint)((void*)t) + 536), *(tagSIZE*)((nint)((void*)t) + 528), zoom);
        InvalidateRect((HWND__*)(*(int*)t), null, 1);
    }

    // WM_PAINT: GDI+ draws an image only at its own size, so the part of the zoomed image inside the
    // client area is made, pixel by pixel, from the loaded image's pixels and drawn.
    internal static unsafe void ImageDisplayWndPaint(ImageDisplayWnd* t)
    {
        tagPAINTSTRUCT paint;
        HDC__* hdc = BeginPaint((HWND__*)(*(int*)t), &paint);
        int left = *(int*)((nint)((void*)t) + 548);
        int top = *(int*)((nint)((void*)t) + 552);
        int width = *(int*)((nint)((void*)t) + 556);
        int height = *(int*)((nint)((void*)t) + 560);
        // Negative offsets mean the zoomed image starts left of or above the client area, and
        // fromX and fromY skip that part. Example: left -32, width 384 and client 320 give
        // min(384, 352) - 32 = 320 columns shown.
        int fromX = Math.Max(-left, 0);
        int fromY = Math.Max(-top, 0);
        int shownWidth = Math.Min(width, *(int*)((nint)((void*)t) + 536) - left) - fromX;
        int shownHeight = Math.Min(height, *(int*)((nint)((void*)t) + 540) - top) - fromY;
        Gdiplus.GpGraphics* nativeGraphics;
        Gdiplus.GpBitmap* nativeZoomed;
        // Nothing is drawn without an image, with no visible part, or without a GDI+ graphics for
        // the DC; EndPaint still runs.
        if (*(int*)((nint)((void*)t) + 544) != 0 && shownWidth > 0 && shownHeight > 0 && GdipCreateFromHDC(hdc, &nativeGraphics) == Gdiplus.Status.Ok)
        {
            // The wrappers are filled by hand with a native pointer and a zero last status:
            // Graphics at 0 and 4, and each Bitmap at 4 and 8.
            Gdiplus.Graphics graphics;
            Gdiplus.Bitmap source;
            Gdiplus.Bitmap zoomed;
            *(int*)(&graphics) = (int)nativeGraphics;
            *(int*)((nint)(&graphics) + 4) = 0;
            *(int*)((nint)(&source) + 4) = *(int*)((nint)((void*)t) + 544);
            *(int*)((nint)(&source) + 8) = 0;
            if (GdipCreateBitmapFromScan0(shownWidth, shownHeight, 0, 2498570, null, &nativeZoomed) == Gdiplus.Status.Ok)
            {
                *(int*)((nint)(&zoomed) + 4) = (int)nativeZoomed;
                *(int*)((nint)(&zoomed) + 8) = 0;
                Gdiplus.BitmapData from;
                Gdiplus.BitmapData to;
                if (BitmapLockBits(&source, null, 1u, 2498570, &from) == Gdiplus.Status.Ok)
                {
                    if (BitmapLockBits(&zoomed, null, 2u, 2498570, &to) == Gdiplus.Status.Ok)
                    {
                        for (int y = 0; y < shownHeight; y++)
                        {
                            uint* row = (uint*)((nint)to.Scan0 + y * to.Stride);
                            // Nearest-neighbour sampling by integer division, done in long so the
                            // products cannot overflow. Example: column 32 of a 384-wide zoom of a
                            // 64-wide image reads 32 * 64 / 384 = 5.
                            uint* sourceRow = (uint*)((nint)from.Scan0 + (int)((long)(fromY + y) * from.Height / height) * from.Stride);
                            for (int x = 0; x < shownWidth; x++)
                            {
                                row[x] = sourceRow[(long)(fromX + x) * from.Width / width];
                            }
                        }

                        GdipBitmapUnlockBits(nativeZoomed, &to);
                    }

                    GdipBitmapUnlockBits((Gdiplus.GpBitmap*)(*(int*)((nint)(&source) + 4)), &from);
                }

                GraphicsDrawImage(&graphics, (Gdiplus.Image*)(&zoomed), left + fromX, top + fromY);
                // Only the scratch bitmap is disposed; the loaded image stays owned by the block
                // at 544.
                GdipDisposeImage((Gdiplus.GpImage*)nativeZoomed);
            }

            GraphicsDestroy(&graphics);
        }

        EndPaint((HWND__*)(*(int*)t), &paint);
    }
}
