using System;

// The library's jobs, each in a few lines.
internal static partial class Program
{
    private static void Main()
    {
        Csv();
        Vcard();
        ImageWindow();
        Folder();
        Socket();
    }
}
