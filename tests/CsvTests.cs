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
        Module1.ResetWString((std.r*)&reader);
        File.Delete(path);
    }

    [Fact]
    public void FilesAreReadInTheEncodingDetectEncodingFinds()
    {
        string text = "名前,値\r\n\"a,b\",é";
        byte[] utf8 = System.Text.Encoding.UTF8.GetBytes(text);
        Check(Format.ENCODING_UTF8, "id,name", System.Text.Encoding.ASCII.GetBytes("id,name"));
        Check(Format.ENCODING_UTF8N, text, new byte[] { 239, 187, 191 }.Concat(utf8).ToArray());
        Check(Format.ENCODING_UTF8N, text, utf8);
        Check(Format.ENCODING_UTF16LE, text, new byte[] { 255, 254 }.Concat(System.Text.Encoding.Unicode.GetBytes(text)).ToArray());
        Check(Format.ENCODING_UTF16BE, text, new byte[] { 254, 255 }.Concat(System.Text.Encoding.BigEndianUnicode.GetBytes(text)).ToArray());
        Check(Format.ENCODING_SJIS, "名前,値", 0x96, 0xBC, 0x91, 0x4F, 0x2C, 0x92, 0x6C);
    }

    [Fact]
    public void UnknownBytesAndMissingFiles()
    {
        Check(Format.ENCODING_UNKNOWN, "\uFFFD,A\uFFFD", 0x80, 0x2C, 0x41, 0xFF);
        CCsvFileReaderEx reader = default;
        fixed (char* p = "/nonexistent/file.csv") {
            Assert.Equal(0, Module1.CsvReaderOpen(&reader, p));
        }
    }
}
