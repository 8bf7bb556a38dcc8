/*
 * Splits a CSV line into columns, builds a line back from them, quotes text set into one column,
 * and reads a whole text file into a wide string by its detected encoding, with byte checks for
 * ASCII and UTF-8. LCSV_SetLineText builds a new column vector and points csvLine at it only after
 * LCSV_Release has freed the one before. Each column takes 56 bytes: its display text at +0 and
 * its actual text, as written in the line, at +28, both wide strings that GridConstruct sets
 * empty.
 */
using System;
using System.Runtime.InteropServices;

// CSV lines and CSV text files.
internal partial class Module1
{
    /// <summary>
    /// The line built by the last LCSV_SetLineText call that got text; null until then.
    /// </summary>
    internal static unsafe TCsvLineW* csvLine;

    // Makes lpszLineText the current line: columns split at commas, a column in double quotes may
    // hold commas and doubled quotes. Each column keeps its display text and its actual text.
    internal static unsafe int LCSV_SetLineText(char* lpszLineText)
    {
        // Null input returns 0 before anything is released, so the current line stays.
        if (lpszLineText == null)
        {
            return 0;
        }

        LCSV_Release();
        // A new 16-byte column vector; csvLine is pointed at it only once every column is in.
        TCsvLineW* line = (TCsvLineW*)@new(16u);
        char* current = lpszLineText;
        while (true)
        {
            char* start = current;
            TCsvGridW column;
            GridConstruct(&column);
            // Only a quote as the column's first character opens quoting; a quote later in an
            // unquoted column is kept as text.
            bool quoted = *current == '"';
            if (quoted)
            {
                current++;
            }

            while (*current != '\0' && (quoted || *current != ','))
            {
                // Inside quotes, a quote followed by another keeps one of them; followed by
                // anything else it ends the quoting, and text up to the next comma is still added.
                // Example: "a,""b""" gives the display text a,"b".
                if (quoted && *current == '"')
                {
                    current++;
                    if (*current != '"')
                    {
                        quoted = false;
                        continue;
                    }
                }

                AppendWString((std.wstring*)&column, current, 1u);
                current++;
            }

            // The actual text is the raw slice from the column's start to where scanning stopped,
            // quotes included, so the example above keeps "a,""b""".
            AssignWString((std.wstring*)((nint)((void*)&column) + 28), start, (uint)(current - start));
            GridVectorPushBack((std.GridVector*)line, &column);
            GridDestroy(&column);
            // The end of the text closes the last column; a comma always starts another, so "a,"
            // gives two columns, the second empty, and an empty line gives one empty column.
            if (*current == '\0')
            {
                break;
            }

            current++;
        }

        csvLine = line;
        return 1;
    }

    /// <summary>
    /// Empties both of a column's strings: zero bytes, then capacity 7 at +20 and +48.
    /// </summary>
    internal static unsafe void GridConstruct(TCsvGridW* t)
    {
        *t = default;
        *(int*)((nint)((void*)t) + 20) = 7;
        *(int*)((nint)((void*)t) + 48) = 7;
    }

    // The texts of the line's columns (their actual texts, as the line writes them, or their display
    // texts) joined with commas, cut to bufferSize and terminated.
    internal static unsafe void CsvLineGetText(TCsvLineW* t, char* buffer, int bufferSize, [MarshalAs(UnmanagedType.U1)] bool bActual)
    {
        char comma = ',';
        char end = '\0';
        std.wstring line;
        ConstructWString(&line, &end);
        for (int i = 0; i < CsvLineColumnCount(t); i++)
        {
            if (i > 0)
            {
                AppendWString(&line, &comma, 1u);
            }

            // *(int*)t is the column vector's first element, and bActual picks the string at +28
            // over +0. Example: columns a,"b" and x with bActual give "a,""b""",x.
            OperatorPlusAssign(&line, (std.wstring*)(*(int*)t + i * 56 + (bActual ? 28 : 0)));
        }

        if (bufferSize > 0)
        {
            // The length sits at +16 and is cut to leave room for the terminator, so a 9-character
            // text in a bufferSize of 5 copies 4; a bufferSize of 0 or less writes nothing.
            int length = *(int*)((nint)((void*)&line) + 16);
            length = (length < bufferSize - 1) ? length : (bufferSize - 1);
            CharTraitsMove(buffer, WStringData(&line), (uint)length);
            buffer[length] = '\0';
        }

        ResetWString(&line);
    }

    // Sets the column's display text, and its actual text to the CSV form of it: in double quotes,
    // quotes doubled, when it holds a comma, a quote or a line break. Empty columns are added up to
    // intIndex.
    internal static unsafe void CsvLineSetColumnText(TCsvLineW* t, int intIndex, char* lpszText)
    {
        TCsvGridW empty;
        GridConstruct(&empty);
        // Pads with empty columns until intIndex exists: index 3 on a one-column line adds three.
        while (CsvLineColumnCount(t) <= intIndex)
        {
            GridVectorPushBack((std.GridVector*)t, &empty);
        }

        GridDestroy(&empty);
        std.wstring* column = (std.wstring*)(*(int*)t + intIndex * 56);
        std.wstring* actual = (std.wstring*)((nint)((void*)column) + 28);
        AssignWString(column, lpszText);
        bool special = false;
        for (char* current = lpszText; *current != '\0'; current++)
        {
            special |= *current == ',' || *current == '"' || *current == '\r' || *current == '\n';
        }

        if (!special)
        {
            AssignWString(actual, lpszText);
            return;
        }

        char quote = '"';
        AssignWString(actual, &quote, 1u);
        // Each quote is written twice inside the surrounding quotes: say "hi" becomes "say
        // ""hi""", and a,b becomes "a,b".
        for (char* current = lpszText; *current != '\0'; current++)
        {
            AppendWString(actual, current, 1u);
            if (*current == '"')
            {
                AppendWString(actual, current, 1u);
            }
        }

        AppendWString(actual, &quote, 1u);
    }

    // Reads the whole file at szFilePath into pText, decoded from the encoding DetectEncoding finds,
    // without a byte-order mark. Returns 0 when the file cannot be opened.
    internal static unsafe int ReadTextFile(char* szFilePath, std.wstring* pText)
    {
        // CreateFileW reports failure as INVALID_HANDLE_VALUE, which is -1.
        void* handle = CreateFileW(szFilePath, 2147483648u, 1u, null, 3u, 128u, null);
        if ((nint)handle == -1)
        {
            return 0;
        }

        FileObject file;
        *(int*)&file = (int)handle;
        *(int*)((nint)((void*)&file) + 4) = 1;
        *(int*)((nint)((void*)&file) + 8) = 0;
        uint size = GetFileSize(handle, null);
        byte* buffer = (byte*)NewBuffer(size + 2);
        uint read = 0;
        ReadFile(handle, buffer, size, &read, null);
        FileObjectClose(&file);
        // The length used from here on is the count ReadFile reports, not the size GetFileSize
        // gave.
        int bytes = (int)read;
        CFileUtility.ENCODING_FORMAT format = DetectEncoding(buffer, bytes);
        if (format == CFileUtility.ENCODING_FORMAT.ENCODING_UTF16BE)
        {
            // UTF-16BE is swapped into little-endian pairs in place, so both UTF-16 forms share
            // one path below.
            for (int i = 0; i + 1 < bytes; i += 2)
            {
                byte high = buffer[i];
                buffer[i] = buffer[i + 1];
                buffer[i + 1] = high;
            }
        }

        if (format == CFileUtility.ENCODING_FORMAT.ENCODING_UTF16LE || format == CFileUtility.ENCODING_FORMAT.ENCODING_UTF16BE)
        {
            // Both UTF-16 forms drop their first two bytes as the byte-order mark: FE FF 00 41
            // swaps to FF FE 41 00 and gives A.
            AssignWString(pText, (char*)(buffer + 2), (uint)(bytes - 2) / 2);
        }
        else if (format == CFileUtility.ENCODING_FORMAT.ENCODING_EUCJP)
        {
            AsciiToWide converter;
            AsciiToWideConstruct(&converter, (sbyte*)buffer, 20932u);
            AssignWString(pText, (char*)(*(int*)&converter));
            AsciiToWideDestroy(&converter);
        }
        else
        {
            CharsetUtf8 charset;
            CharsetConstruct(&charset);
            // Only a leading EF BB BF, the UTF-8 byte-order mark, is skipped; the bytes go into
            // the converter's narrow string at +4 and come back wide at +88.
            int skip = (bytes >= 3 && *buffer == 239 && buffer[1] == 187 && buffer[2] == 191) ? 3 : 0;
            StringAssign((std.@string*)((nint)((void*)&charset) + 4), (sbyte*)(buffer + skip), (uint)(bytes - skip));
            if (format == CFileUtility.ENCODING_FORMAT.ENCODING_UTF8 || format == CFileUtility.ENCODING_FORMAT.ENCODING_UTF8N)
            {
                Utf8ToWide(&charset);
            }
            else
            {
                DefaultToWide((CharsetDefault*)&charset);
            }

            AssignWString(pText, (std.wstring*)((nint)((void*)&charset) + 88), 0u, uint.MaxValue);
            CharsetDestroy(&charset);
        }

        DeleteBuffer(buffer);
        return 1;
    }

    // Constructs a code-page converter (CharsetUtf8, CharsetDefault): its four strings empty.
    internal static unsafe void CharsetConstruct(CharsetUtf8* t)
    {
        *(CharsetUtf8*)t = default;
        *(int*)((nint)((void*)t) + 24) = 15;
        *(int*)((nint)((void*)t) + 52) = 7;
        *(int*)((nint)((void*)t) + 80) = 15;
        *(int*)((nint)((void*)t) + 108) = 7;
    }

    internal static unsafe void CharsetDestroy(CharsetUtf8* t)
    {
        StringTidy((std.@string*)((nint)((void*)t) + 4));
        ResetWString((std.wstring*)((nint)((void*)t) + 32));
        StringTidy((std.@string*)((nint)((void*)t) + 60));
        ResetWString((std.wstring*)((nint)((void*)t) + 88));
    }

    // Whether every byte is 7-bit ASCII, which UTF-8 reads as it is.
    internal static unsafe int IsAscii(byte* pbtBuffer, int iBytes)
    {
        for (int i = 0; i < iBytes; i++)
        {
            // Any byte of 128 or more is outside 7-bit ASCII; an empty buffer counts as ASCII.
            if (pbtBuffer[i] >= 128)
            {
                return 0;
            }
        }

        return 1;
    }

    // Whether iBytes bytes from iOffset are well-formed UTF-8.
    internal static unsafe int IsUtf8(byte* pbtBuffer, int iOffset, int iBytes)
    {
        byte* current = pbtBuffer + iOffset;
        byte* end = current + iBytes;
        while (current < end)
        {
            byte lead = *current;
            // The lead byte sets how many continuation bytes follow: 0 below 80 hex, 1 for C2 to
            // DF, 2 for E0 to EF, 3 for F0 to F4; C0, C1, F5 and up, and a stray continuation byte
            // give -1.
            int follow = (lead < 128) ? 0 : (lead >= 194 && lead <= 223) ? 1 : (lead >= 224 && lead <= 239) ? 2 : (lead >= 240 && lead <= 244) ? 3 : (-1);
            if (follow < 0 || end - current <= follow)
            {
                return 0;
            }

            for (int i = 1; i <= follow; i++)
            {
                // Each continuation byte must match 10xxxxxx: E3 81 82 has two that pass and moves
                // on by three, and a sequence cut off by the end fails.
                if ((current[i] & 192) != 128)
                {
                    return 0;
                }
            }

            current += follow + 1;
        }

        return 1;
    }
}
