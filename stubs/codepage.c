/* Stand-in for Windows: MultiByteToWideChar and WideCharToMultiByte, handing on to the C library's
   iconv. Not Windows. Code pages: 65001 UTF-8; 0 (the ANSI code page) and 932 Shift_JIS, as on the
   Japanese Windows this library reads files for; 20932 and 51932 EUC-JP. */
#include <errno.h>
#include <iconv.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "k32.h"

static const char *charset(uint32_t codePage, char *name)
{
    if (codePage == 65001)
        return "UTF-8";
    if (codePage == 0 || codePage == 932)
        return "CP932";
    if (codePage == 20932 || codePage == 51932)
        return "EUC-JP";
    sprintf(name, "CP%u", codePage);
    return name;
}

/* Converts length bytes of src, unit bytes a character at least; what cannot be converted becomes
   bad. Writes to dest (size bytes) or, when dest is null, only counts. Answers the bytes made, or
   0 with the last error set. */
static int convert(const char *to, const char *from, const char *src, size_t length, size_t unit,
                   char *dest, size_t size, const char *bad, size_t badLength)
{
    iconv_t cd = iconv_open(to, from);
    char chunk[256];
    size_t total = 0;
    if (cd == (iconv_t)-1) {
        SetLastError(87);  /* ERROR_INVALID_PARAMETER */
        return 0;
    }
    while (length > 0) {
        char *out = dest != NULL ? dest + total : chunk;
        size_t room = dest != NULL ? size - total : sizeof chunk;
        char *start = out;
        size_t result = iconv(cd, (char **)&src, &length, &out, &room);
        total += (size_t)(out - start);
        if (result != (size_t)-1)
            break;
        if (errno == E2BIG && dest == NULL)
            continue;
        if (errno == E2BIG || (dest != NULL && size - total < badLength)) {
            iconv_close(cd);
            SetLastError(122);  /* ERROR_INSUFFICIENT_BUFFER */
            return 0;
        }
        if (dest != NULL)
            memcpy(dest + total, bad, badLength);
        total += badLength;
        src += unit;
        length = length > unit ? length - unit : 0;
        iconv(cd, NULL, NULL, NULL, NULL);
    }
    iconv_close(cd);
    return (int)total;
}

int MultiByteToWideChar(uint32_t codePage, uint32_t flags, const char *src, int srcLength,
                        WCHAR *dest, int destLength)
{
    static const WCHAR replacement = 0xFFFD;
    char name[16];
    (void)flags;
    if (srcLength < 0)
        srcLength = (int)strlen(src) + 1;
    return convert("UTF-16LE", charset(codePage, name), src, (size_t)srcLength, 1,
                   destLength > 0 ? (char *)dest : NULL,
                   destLength > 0 ? (size_t)destLength * 2 : 0, (const char *)&replacement, 2) / 2;
}

int WideCharToMultiByte(uint32_t codePage, uint32_t flags, const WCHAR *src, int srcLength,
                        char *dest, int destLength, const char *defaultChar, int *usedDefault)
{
    char name[16];
    (void)flags, (void)usedDefault;
    if (srcLength < 0)
        for (srcLength = 1; src[srcLength - 1] != 0; srcLength++)
            ;
    return convert(charset(codePage, name), "UTF-16LE", (const char *)src, (size_t)srcLength * 2, 2,
                   destLength > 0 ? dest : NULL, (size_t)(destLength > 0 ? destLength : 0),
                   defaultChar != NULL ? defaultChar : "?", 1);
}

char *utf8_path(const WCHAR *path)
{
    int length = WideCharToMultiByte(65001, 0, path, -1, NULL, 0, NULL, NULL);
    char *name = length > 0 ? malloc((size_t)length) : NULL;
    if (name != NULL && WideCharToMultiByte(65001, 0, path, -1, name, length, NULL, NULL) == 0) {
        free(name);
        name = NULL;
    }
    return name;
}
