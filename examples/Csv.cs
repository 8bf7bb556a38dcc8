/*
 * Runs the CSV library on a line in memory: it sets the line, prints column 1 and the column
 * count, sets column 2 to text holding a comma and prints the line back. It then opens a Shift_JIS
 * file with CsvReaderOpen and prints the text the reader leaves in its leading wstring.
 */
using System;
using System.IO;

internal static partial class Program
{
    private static unsafe void Csv()
    {
        char* buffer = stackalloc char[256];
        // The middle field is quoted and holds a comma. These strings stay pinned only inside this
        // block.
        fixed (char* line = "id,\"Smith, J\",42", text = "Tokyo, Japan") {
            Module1.LCSV_SetLineText(line);
            Module1.LCSV_GetColumnText(1, buffer, 256);
            Console.WriteLine("columns: " + Module1.LCSV_GetColumnCount() + ", column 1: " + new string(buffer));
            Module1.LCSV_SetColumnText(2, text);
        }
        Module1.LCSV_GetLineText(buffer, 256);
        Console.WriteLine("line: " + new string(buffer));
        Module1.LCSV_Release();

        // "名前,値" and "田中,1" in Shift_JIS
        string path = Path.Combine(Path.GetTempPath(), "example-sjis.csv");
        File.WriteAllBytes(path, new byte[] { 0x96, 0xBC, 0x91, 0x4F, 0x2C, 0x92, 0x6C, 0x0D, 0x0A, 0x93, 0x63, 0x92, 0x86, 0x2C, 0x31 });
        // A zeroed reader gets 7 at offset 20, the wstring capacity that WStringData reads as an
        // empty inline string.
        CCsvFileReaderEx reader = default;
        *(int*)((byte*)&reader + 20) = 7;
        fixed (char* p = path) {
            Module1.CsvReaderOpen(&reader, p);
        }
        string content = new string(Module1.WStringData((std.wstring*)&reader), 0, *(int*)((byte*)&reader + 16));
        Console.WriteLine("Shift_JIS file, first line: " + content.Split('\r')[0]);
        Module1.ResetWString((std.wstring*)&reader);
        File.Delete(path);
    }
}
