/* Stand-in for Windows (kernel32, user32, gdi32, GDI+, shell32, Winsock, the MSVC runtime) on this
   machine: declarations shared by the stand-in's files. Not Windows; only what the library calls. */
#include <stddef.h>
#include <stdint.h>

typedef uint16_t WCHAR;

void *k32_malloc(size_t size);
void k32_free(void *p);
void SetLastError(uint32_t error);
