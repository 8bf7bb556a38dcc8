/*
 * Puts the image window inside a 320x240 Static host and writes a 64x48 24-bit BMP. It loads the
 * image and prints the zoom at offset 520 after fitting, after two zoom-ins and after a zoom-out,
 * then hides and destroys the window.
 */
using System;
using System.IO;

internal static partial class Program
{
    private static unsafe void ImageWindow()
    {
        HWND__* host;
        fixed (char* name = "Static")
        {
            host = Module1.CreateWindowExW(0u, name, null, 0x10000000u, 0, 0, 320, 240, null, null, null, null);
        }

        HWND__* window = Module1.WOCreateImageDisplayWnd(host);
        // The image window stores its state block in the host's -21 long as well, so the host
        // handle reaches it.
        ImageDisplayWnd* t = (ImageDisplayWnd*)Module1.GetWindowLongW(host, -21);
        string path = Path.Combine(Path.GetTempPath(), "example-64x48.bmp");
        using (BinaryWriter w = new BinaryWriter(File.Create(path)))
        {
            // A 14-byte file header comes first, then a 40-byte info header ending in 24 zero
            // bytes: 14 + 40 = 54 is the pixel offset.
            w.Write((ushort)0x4D42); w.Write(54 + 64 * 48 * 3); w.Write(0); w.Write(54);
            w.Write(40); w.Write(64); w.Write(48); w.Write((ushort)1); w.Write((ushort)24); w.Write(new byte[24]);
            // Each 64-pixel row is 192 bytes, a multiple of 4, so rows need no padding.
            for (int i = 0; i < 64 * 48; i++)
            {
                w.Write((byte)(i % 64 * 4)); w.Write((byte)(i / 64 * 5)); w.Write((byte)128);
            }
        }

        fixed (char* p = path)
        {
            Module1.WOSetImagePath(host, p);
        }

        Console.WriteLine("64x48 image in a 320x240 window, zoom fitted: " + *(double*)((byte*)t + 520));
        Module1.ZoomIn(t);
        Console.WriteLine("zoomed in: " + *(double*)((byte*)t + 520));
        Module1.ZoomIn(t);
        Console.WriteLine("zoomed in: " + *(double*)((byte*)t + 520));
        Module1.ZoomOut(t);
        Console.WriteLine("zoomed out: " + *(double*)((byte*)t + 520));
        Module1.WOShowImageDisplayWnd(host, false);
        Console.WriteLine("hidden: " + (Module1.ShowWindow(window, 0) == 0));
        Module1.WODestroyImageDisplayWnd(host);
        // The image window's destroy handler clears the host's -21 long, which this check reads.
        Console.WriteLine("destroyed, host holds no image window: " + (Module1.GetWindowLongW(host, -21) == 0));
        Module1.DestroyWindow(host);
        File.Delete(path);
    }
}
