/*
 * Tests the image window that WOCreateImageDisplayWnd attaches to a host window. The tests reach
 * its ImageDisplayWnd through the host's GWLP_USERDATA slot (-21) and read fields at the offsets
 * listed with that type. Host makes a visible Static window, Bmp writes a uniformly gray image,
 * and Pixel reads back what is drawn. Together they let each test check zoom, placement and
 * drawing after loading, zooming, wheel and size messages, hiding and destroying.
 */
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

// The image window, through the first commit's WO* functions, ZoomIn and ZoomOut.
public unsafe class ImageTests
{
    static HWND__* Host(int width, int height)
    {
        fixed (char* name = "Static") {
            return Module1.CreateWindowExW(0u, name, null, 0x10000000u, 0, 0, width, height, null, null, null, null);
        }
    }

    // A 24-bit BMP of width x height, every pixel the same.
    static string Bmp(int width, int height)
    {
        string path = Path.GetTempFileName();
        // Rows are padded to a multiple of 4 bytes. 40 pixels give 120 bytes, already a multiple,
        // while 41 would give 123, rounded up to 124.
        int stride = (width * 3 + 3) & ~3;
        using (var w = new BinaryWriter(File.Create(path))) {
            // The fields are the BM signature, the file size, a reserved word and the pixel offset
            // 54, which is the 14-byte file header plus the 40-byte info header.
            w.Write((ushort)0x4D42); w.Write(54 + stride * height); w.Write(0); w.Write(54);
            w.Write(40); w.Write(width); w.Write(height); w.Write((ushort)1); w.Write((ushort)24);
            // A positive height stores rows bottom-up, and zeroing the remaining 24 bytes leaves
            // the image uncompressed.
            w.Write(new byte[24]);
            for (int i = 0; i < stride * height; i++)
                w.Write((byte)0x80);
        }
        return path;
    }

    [DllImport("libkernel32.so")]
    static extern byte* window_of(nuint hwnd);

    // What the stand-in's window (100 pixels wide) shows at (x, y): its memory bitmap lies at +40.
    static uint Pixel(HWND__* window, int x, int y) => (*(uint**)(window_of((nuint)window) + 40))[y * 100 + x];

    static double Zoom(ImageDisplayWnd* t) => *(double*)((byte*)t + 520);

    static int Field(ImageDisplayWnd* t, int offset) => *(int*)((byte*)t + offset);

    static void SetPath(HWND__* host, string path)
    {
        fixed (char* p = path) {
            Module1.WOSetImagePath(host, p);
        }
    }

    [Fact]
    public void ShowsAnImageFittedZoomedHiddenAndDestroyed()
    {
        HWND__* host = Host(100, 100);
        HWND__* window = Module1.WOCreateImageDisplayWnd(host);
        ImageDisplayWnd* t = (ImageDisplayWnd*)Module1.GetWindowLongW(host, -21);
        Assert.True(window != null && Field(t, 0) == (int)window);
        string bmp = Bmp(40, 30);
        SetPath(host, bmp);
        // The fit zoom is min(100/40, 100/30) = 2.5. That gives a 100 x 75 image centered at top
        // (100 - 75) / 2 = 12.5, kept as 12.
        Assert.Equal(2.5, Zoom(t));
        Assert.Equal(new[] { 0, 12, 100, 75 }, new[] { Field(t, 548), Field(t, 552), Field(t, 556), Field(t, 560) });
        // Row 11 is above the image and row 87 (12 + 75) is below it, so both stay white.
        Assert.Equal(new[] { 0xFFFFFFFFu, 0xFF808080u, 0xFFFFFFFFu }, new[] { Pixel(window, 50, 11), Pixel(window, 50, 12), Pixel(window, 99, 87) });
        Module1.ZoomIn(t);
        // ZoomIn takes 2.5 to 3.0, and ZoomOut then takes 3.0 to 2.0.
        Assert.Equal(3.0, Zoom(t));
        Assert.Equal(0xFF808080u, Pixel(window, 0, 5));
        Module1.ZoomOut(t);
        Assert.Equal(2.0, Zoom(t));
        // WM_MOUSEWHEEL (522) with +120 in the high word zooms in one step, and -120 zooms out one
        // step.
        Module1.SendMessageW(window, 522u, 120u << 16, 0);
        Assert.Equal(2.5, Zoom(t));
        Module1.SendMessageW(window, 522u, unchecked((uint)-120 << 16), 0);
        Assert.Equal(2.0, Zoom(t));
        // WM_SIZE (5) packs width 200 low and height 100 high. At zoom 2.0 the image is 80 x 60,
        // centered at left (200 - 80) / 2 = 60 and top (100 - 60) / 2 = 20, so resizing recenters
        // the image without changing the zoom.
        Module1.SendMessageW(window, 5u, 0u, 100 << 16 | 200);
        Assert.Equal(new[] { 60, 20, 80, 60 }, new[] { Field(t, 548), Field(t, 552), Field(t, 556), Field(t, 560) });
        Module1.WOShowImageDisplayWnd(host, false);
        // ShowWindow returns whether the window was visible before, so 0 shows it had been hidden.
        Assert.Equal(0, Module1.ShowWindow(window, 0));
        Module1.WOShowImageDisplayWnd(host, true);
        Assert.NotEqual(0, Module1.ShowWindow(window, 1));
        Module1.WODestroyImageDisplayWnd(host);
        // Destroying the window clears the host's slot, and ShowWindow on the destroyed window
        // returns 0.
        Assert.Equal(0, Module1.GetWindowLongW(host, -21));
        Assert.Equal(0, Module1.ShowWindow(window, 1));
        Module1.DestroyWindow(host);
        File.Delete(bmp);
    }

    [Fact]
    public void ZoomStepsByBandAndStopsAboveZero()
    {
        HWND__* host = Host(100, 100);
        Module1.WOCreateImageDisplayWnd(host);
        ImageDisplayWnd* t = (ImageDisplayWnd*)Module1.GetWindowLongW(host, -21);
        // Each row is the start zoom, the result of ZoomIn and the result of ZoomOut. The step
        // depends on the start: 1.0 moves by 0.5 either way, while 3.0 goes up to 4.0 and down to
        // 2.0.
        double[][] steps = { new[] { 0.5, 0.7, 0.3 }, new[] { 0.15, 0.35, 0.1 }, new[] { 1.0, 1.5, 0.5 }, new[] { 2.5, 3.0, 2.0 }, new[] { 3.0, 4.0, 2.0 } };
        foreach (double[] step in steps) {
            *(double*)((byte*)t + 520) = step[0];
            Module1.ZoomIn(t);
            // Comparing to 9 decimal places allows for sums like 0.5 + 0.2 that aren't exact in
            // binary.
            Assert.Equal(step[1], Zoom(t), 9);
            *(double*)((byte*)t + 520) = step[0];
            Module1.ZoomOut(t);
            Assert.Equal(step[2], Zoom(t), 9);
        }
        *(double*)((byte*)t + 520) = 0.05;
        Module1.ZoomOut(t);
        // Zooming out from 0.05 leaves the zoom unchanged rather than dropping to zero or below.
        Assert.Equal(0.05, Zoom(t));
        Module1.WODestroyImageDisplayWnd(host);
        Module1.DestroyWindow(host);
    }

    [Fact]
    public void APathThatIsNoImageOrTooLongLeavesTheWindowEmpty()
    {
        HWND__* host = Host(100, 100);
        Module1.WOCreateImageDisplayWnd(host);
        ImageDisplayWnd* t = (ImageDisplayWnd*)Module1.GetWindowLongW(host, -21);
        string bmp = Bmp(40, 30);
        SetPath(host, bmp);
        string text = Path.GetTempFileName();
        File.WriteAllText(text, "no image here, only text that is long enough to pass for a header");
        // The three bad paths are a text file, a missing file and a 262-char path, longer than the
        // 258-char buffer at +4.
        foreach (string path in new[] { text, text + ".missing", new string('x', 262) }) {
            SetPath(host, path);
            // Each bad path clears the loaded image and its size but keeps the zoom set by the
            // earlier image.
            Assert.Equal(new[] { 0, 0, 0 }, new[] { Field(t, 544), Field(t, 528), Field(t, 532) });
            Assert.Equal(2.5, Zoom(t));
        }
        Module1.WODestroyImageDisplayWnd(host);
        Module1.DestroyWindow(host);
        File.Delete(bmp);
        File.Delete(text);
    }

    [Fact]
    public void AHostWithNoImageWindowIsLeftAlone()
    {
        HWND__* host = Host(100, 100);
        // No image window is attached, so every WO call finds nothing and the slot stays 0.
        SetPath(host, "none.bmp");
        Module1.WOShowImageDisplayWnd(host, false);
        Module1.WODestroyImageDisplayWnd(host);
        Assert.Equal(0, Module1.GetWindowLongW(host, -21));
        Assert.Equal(1, Module1.DestroyWindow(host));
    }
}
