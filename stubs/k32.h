/* Stand-in for Windows (kernel32, user32, gdi32, GDI+, shell32, Winsock, the MSVC runtime) on this
   machine: declarations shared by the stand-in's files. Not Windows; only what the library calls. */
#include <stddef.h>
#include <stdint.h>

typedef uint16_t WCHAR;

void *k32_malloc(size_t size);
void k32_free(void *p);
void SetLastError(uint32_t error);
char *utf8_path(const WCHAR *path);  /* a path for the C library, malloc'd; null when it will not convert */

/* A handle the stand-in hands out (a file, an event): a block of the region whose first field
   says what it is. CloseHandle closes and frees it. */
enum { HANDLE_FILE = 1, HANDLE_EVENT };
typedef struct {
    int kind;
    int value;  /* a file's descriptor; whether an event is set */
} HANDLE_OBJECT;

/* A window of the stand-in (user32.c): its handle is its slot's number from 1, and its device
   context is the same number, drawing into the window's memory bitmap (bits, 32-bit ARGB). */
typedef int32_t (*WNDPROC)(uintptr_t hwnd, uint32_t message, uint32_t wParam, int32_t lParam);
typedef struct {
    WNDPROC proc;
    uintptr_t parent;
    int width, height, visible, background;
    int32_t userData;
    uint32_t *bits;
} WINDOW;
WINDOW *window_of(uintptr_t hwnd);  /* null when hwnd is no window */
uintptr_t make_window(WNDPROC proc, uintptr_t parent, int width, int height, int visible);
int32_t SendMessageW(uintptr_t hwnd, uint32_t message, uint32_t wParam, int32_t lParam);
int DestroyWindow(uintptr_t hwnd);
