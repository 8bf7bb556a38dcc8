/* Stand-in for Windows (kernel32, user32, gdi32, GDI+, shell32, Winsock, the MSVC runtime) on this
   machine: declarations shared by the stand-in's files. Not Windows; only what the library calls. */
#include <stddef.h>
#include <stdint.h>

typedef uint16_t WCHAR;

void *k32_malloc(size_t size);
void k32_free(void *p);
void SetLastError(uint32_t error);

/* A handle the stand-in hands out (a file, an event): a block of the region whose first field
   says what it is. CloseHandle closes and frees it. */
enum { HANDLE_FILE = 1, HANDLE_EVENT };
typedef struct {
    int kind;
    int value;  /* a file's descriptor; whether an event is set */
} HANDLE_OBJECT;
