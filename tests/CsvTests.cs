/*
 * Exercises the LCSV functions, which keep one current line that LCSV_SetLineText sets and
 * LCSV_Release frees, along with encoding detection and CsvReaderOpen. Check takes one byte
 * sequence through both paths. It asserts the format DetectEncoding returns, writes the bytes to a
 * temp file, opens that file and compares the decoded text held at the reader's +0.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Format = CFileUtility.ENCODING_FORMAT;

// CSV lines and CSV text files.
public unsafe class CsvTests
{
    static void Check(Format format, string text, params byte[] bytes)
    {
        fixed (byte* p = bytes) {
            Assert.Equal(format, Module1.DetectEncoding(p, bytes.Length));
        }
        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, bytes);
        CCsvFileReaderEx reader = default;
        *(int*)((byte*)&reader + 20) = 7;
        fixed (char* p = path) {
            Assert.Equal(1, Module1.CsvReaderOpen(&reader, p));
        }
        Assert.Equal(text, StringTests.Text(&reader));
        // The reader's text is its leading wstring, so the cast lets ResetWString release it
        // before the file is deleted.
        Module1.ResetWString((std.wstring*)&reader);
        File.Delete(path);
    }

    static string Column(int index)
    {
        char* buffer = stackalloc char[64];
        // Any result other than 1, such as one for an index outside 0 to count - 1, gives null.
        // The 64 chars include the terminator.
        return Module1.LCSV_GetColumnText(index, buffer, 64) == 1 ? new string(buffer) : null;
    }

    /// <summary>
    /// Text longer than size - 1 is cut to fit and still reports 1. With size 4, "a,,b,,,z" comes
    /// back as "a,,".
    /// </summary>
    static string Line(int size)
    {
        char* buffer = stackalloc char[size];
        return Module1.LCSV_GetLineText(buffer, size) == 1 ? new string(buffer) : null;
    }

    [Fact]
    public void ALineWithAQuotedColumnIsReadAndChanged()
    {
        fixed (char* line = "id,\"Smith, \"\"J\"\"\",42", text = "4,2") {
            Assert.Equal(1, Module1.LCSV_SetLineText(line));
            Assert.Equal(3, Module1.LCSV_GetColumnCount());
            Assert.Equal("Smith, \"J\"", Column(1));
            Assert.Equal(1, Module1.LCSV_SetColumnText(2, text));
            Assert.Equal("4,2", Column(2));
            // Column 2 is quoted on output because it now holds a comma, and column 1's inner
            // quotes are doubled again.
            Assert.Equal("id,\"Smith, \"\"J\"\"\",\"4,2\"", Line(64));
        }
        Module1.LCSV_Release();
    }

    [Fact]
    public void EmptyColumnsIndexesNullTextsAndShortBuffers()
    {
        fixed (char* line = "a,,b", text = "z") {
            Assert.Equal(1, Module1.LCSV_SetLineText(line));
            Assert.Equal(3, Module1.LCSV_GetColumnCount());
            Assert.Equal("", Column(1));
            Assert.Null(Column(-1));
            Assert.Null(Column(3));
            Assert.Equal(0, Module1.LCSV_SetColumnText(-1, text));
            Assert.Equal(0, Module1.LCSV_SetColumnText(0, null));
            Assert.Equal(0, Module1.LCSV_SetLineText(null));
            // Index 5 on a 3-column line adds empty columns 3 and 4 before z, so three commas
            // separate b from z.
            Assert.Equal(1, Module1.LCSV_SetColumnText(5, text));
            Assert.Equal("a,,b,,,z", Line(64));
            Assert.Equal("a,,", Line(4));
        }
        Module1.LCSV_Release();
        // After release there is no line, so the count is 0 and reading fails.
        Assert.Equal(0, Module1.LCSV_GetColumnCount());
        Assert.Null(Line(4));
    }

    [Fact]
    public void FilesAreReadInTheEncodingDetectEncodingFinds()
    {
        string text = "名前,値\r\n\"a,b\",é";
        byte[] utf8 = System.Text.Encoding.UTF8.GetBytes(text);
        // Pure ASCII detects as ENCODING_UTF8, while UTF-8 holding non-ASCII detects as
        // ENCODING_UTF8N, with or without the EF BB BF mark.
        Check(Format.ENCODING_UTF8, "id,name", System.Text.Encoding.ASCII.GetBytes("id,name"));
        Check(Format.ENCODING_UTF8N, text, new byte[] { 239, 187, 191 }.Concat(utf8).ToArray());
        Check(Format.ENCODING_UTF8N, text, utf8);
        // The FF FE and FE FF marks choose little- and big-endian UTF-16.
        Check(Format.ENCODING_UTF16LE, text, new byte[] { 255, 254 }.Concat(System.Text.Encoding.Unicode.GetBytes(text)).ToArray());
        Check(Format.ENCODING_UTF16BE, text, new byte[] { 254, 255 }.Concat(System.Text.Encoding.BigEndianUnicode.GetBytes(text)).ToArray());
        Check(Format.ENCODING_SJIS, "名前,値", 0x96, 0xBC, 0x91, 0x4F, 0x2C, 0x92, 0x6C);
    }

    [Fact]
    public void UnknownBytesAndMissingFiles()
    {
        // 0x80 and 0xFF fit no format, so detection gives ENCODING_UNKNOWN and each becomes U+FFFD
        // in the text.
        Check(Format.ENCODING_UNKNOWN, "\uFFFD,A\uFFFD", 0x80, 0x2C, 0x41, 0xFF);
        CCsvFileReaderEx reader = default;
        fixed (char* p = "/nonexistent/file.csv") {
            // A missing file makes CsvReaderOpen return 0.
            Assert.Equal(0, Module1.CsvReaderOpen(&reader, p));
        }
    }
}
