using System;

// The image window.
internal partial class Module1
{
    internal static unsafe void ayt(ImageDisplayWnd* t, tagSIZE a, tagSIZE b, double zoom) { throw new NotImplementedException(); }
}
