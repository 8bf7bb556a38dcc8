/* Stand-in for Windows: the MSVC runtime's wide-string functions the vCard code calls.
   Not Windows; WCHAR is 16-bit here, so the wide ones are the stand-in's own. */
#include <string.h>
#include "k32.h"

int lstrlenW(const WCHAR *s);

/* Compares as the "C" locale does: A-Z as a-z. */
int _wcsicmp(const WCHAR *a, const WCHAR *b)
{
    WCHAR x, y;
    do {
        x = (*a >= 'A' && *a <= 'Z') ? *a + 32 : *a;
        y = (*b >= 'A' && *b <= 'Z') ? *b + 32 : *b;
        a++;
        b++;
    } while (x != 0 && x == y);
    return (int)x - (int)y;
}

WCHAR *_wcsdup(const WCHAR *s)
{
    size_t bytes = ((size_t)lstrlenW(s) + 1) * 2;
    WCHAR *copy = k32_malloc(bytes);
    if (copy != NULL)
        memcpy(copy, s, bytes);
    return copy;
}
