using System;

// CSV lines and CSV text files.
internal partial class Module1
{
    internal static unsafe TCsvLineW* fz;

    internal static unsafe void abf(TCsvLineW* line, char* buffer, int size, bool actual) { throw new NotImplementedException(); }
    internal static unsafe void abd(TCsvLineW* line, int index, char* text) { throw new NotImplementedException(); }

    // Reads the whole file at szFilePath into pText, decoded from the encoding DetectEncoding finds,
    // without a byte-order mark. Returns 0 when the file cannot be opened.
    internal static unsafe int aby(char* szFilePath, std.r* pText)
    {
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
        int bytes = (int)read;
        CFileUtility.ENCODING_FORMAT format = DetectEncoding(buffer, bytes);
        if (format == CFileUtility.ENCODING_FORMAT.ENCODING_UTF16BE)
        {
            for (int i = 0; i + 1 < bytes; i += 2)
            {
                byte high = buffer[i];
                buffer[i] = buffer[i + 1];
                buffer[i + 1] = high;
            }
        }

        if (format == CFileUtility.ENCODING_FORMAT.ENCODING_UTF16LE || format == CFileUtility.ENCODING_FORMAT.ENCODING_UTF16BE)
        {
            zt(pText, (char*)(buffer + 2), (uint)(bytes - 2) / 2);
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
            int skip = (bytes >= 3 && *buffer == 239 && buffer[1] == 187 && buffer[2] == 191) ? 3 : 0;
            acs((std.q*)((nint)((void*)&charset) + 4), (sbyte*)(buffer + skip), (uint)(bytes - skip));
            if (format == CFileUtility.ENCODING_FORMAT.ENCODING_UTF8 || format == CFileUtility.ENCODING_FORMAT.ENCODING_UTF8N)
            {
                Utf8ToWide(&charset);
            }
            else
            {
                DefaultToWide((CharsetDefault*)&charset);
            }

            zt(pText, (std.r*)((nint)((void*)&charset) + 88), 0u, uint.MaxValue);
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
        StringTidy((std.q*)((nint)((void*)t) + 4));
        ResetWString((std.r*)((nint)((void*)t) + 32));
        StringTidy((std.q*)((nint)((void*)t) + 60));
        ResetWString((std.r*)((nint)((void*)t) + 88));
    }

    // Whether every byte is 7-bit ASCII, which UTF-8 reads as it is.
    internal static unsafe int acc(byte* pbtBuffer, int iBytes)
    {
        for (int i = 0; i < iBytes; i++)
        {
            if (pbtBuffer[i] >= 128)
            {
                return 0;
            }
        }

        return 1;
    }

    // Whether iBytes bytes from iOffset are well-formed UTF-8.
    internal static unsafe int acb(byte* pbtBuffer, int iOffset, int iBytes)
    {
        byte* current = pbtBuffer + iOffset;
        byte* end = current + iBytes;
        while (current < end)
        {
            byte lead = *current;
            int follow = (lead < 128) ? 0 : (lead >= 194 && lead <= 223) ? 1 : (lead >= 224 && lead <= 239) ? 2 : (lead >= 240 && lead <= 244) ? 3 : (-1);
            if (follow < 0 || end - current <= follow)
            {
                return 0;
            }

            for (int i = 1; i <= follow; i++)
            {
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
