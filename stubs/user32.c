/* Stand-in for Windows: the windows of user32 (and the device contexts of gdi32) the library calls.
   Not Windows; no screen and no message loop (the host program runs the loop): a window is a record
   of its procedure, parent, size, visibility, user data and memory bitmap, and messages, posted or
   sent, and InvalidateRect's WM_PAINT are delivered at once. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>
#include "k32.h"

typedef struct {
    uint32_t style;
    WNDPROC lpfnWndProc;
    int cbClsExtra, cbWndExtra;
    void *hInstance, *hIcon, *hCursor, *hbrBackground;
    const WCHAR *lpszMenuName, *lpszClassName;
} WNDCLASSW;
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct {
    uintptr_t hdc;
    int fErase;
    RECT rcPaint;
    int fRestore, fIncUpdate;
    uint8_t rgbReserved[32];
} PAINTSTRUCT;

int lstrlenW(const WCHAR *s);
int32_t DefWindowProcW(uintptr_t hwnd, uint32_t message, uint32_t wParam, int32_t lParam);

/* Registered classes; "Static" is there from the start, as Windows' own classes are. A class with
   a background brush has its windows' memory bitmap filled white (the window colour) by BeginPaint. */
static struct { WCHAR name[64]; WNDPROC proc; void *background; } classes[32] = { { u"Static", DefWindowProcW, NULL } };
static WINDOW windows[256];

WINDOW *window_of(uintptr_t hwnd)
{
    return hwnd >= 1 && hwnd <= 256 && windows[hwnd - 1].proc != NULL ? &windows[hwnd - 1] : NULL;
}

uintptr_t make_window(WNDPROC proc, uintptr_t parent, int width, int height, int visible)
{
    for (uintptr_t i = 0; i < 256; i++)
        if (windows[i].proc == NULL) {
            WINDOW w = { proc, parent, width, height, visible, 0, 0, calloc((size_t)width * height + 1, 4) };
            windows[i] = w;
            return i + 1;
        }
    SetLastError(1158);  /* ERROR_NO_MORE_USER_HANDLES */
    return 0;
}

/* Class names compare as Windows compares them, ignoring the case of ASCII letters. */
static int class_of(const WCHAR *name)
{
    for (int i = 0; i < 32 && classes[i].proc != NULL; i++) {
        const WCHAR *a = classes[i].name, *b = name;
        while (*a != 0 && (*a | 32) == (*b | 32))
            a++, b++;
        if (*a == *b)
            return i;
    }
    return -1;
}

uint16_t RegisterClassW(const WNDCLASSW *c)
{
    int i = 0;
    while (i < 32 && classes[i].proc != NULL)
        i++;
    if (class_of(c->lpszClassName) >= 0 || i == 32 || lstrlenW(c->lpszClassName) >= 64) {
        SetLastError(class_of(c->lpszClassName) >= 0 ? 1410 : 8);  /* ERROR_CLASS_ALREADY_EXISTS */
        return 0;
    }
    memcpy(classes[i].name, c->lpszClassName, (lstrlenW(c->lpszClassName) + 1) * 2);
    classes[i].proc = c->lpfnWndProc;
    classes[i].background = c->hbrBackground;
    return (uint16_t)(0xC000 + i);
}

/* Sends WM_CREATE (its lParam, the CREATESTRUCT, is not made: nothing here reads it). */
uintptr_t CreateWindowExW(uint32_t exStyle, const WCHAR *className, const WCHAR *title, uint32_t style,
                          int x, int y, int width, int height, uintptr_t parent, void *menu,
                          void *instance, void *param)
{
    int c = class_of(className);
    uintptr_t hwnd;
    (void)exStyle, (void)title, (void)x, (void)y, (void)menu, (void)instance, (void)param;
    if (c < 0) {
        SetLastError(1407);  /* ERROR_CANNOT_FIND_WND_CLASS */
        return 0;
    }
    hwnd = make_window(classes[c].proc, parent, width, height, (style & 0x10000000) != 0);
    if (hwnd != 0)
        window_of(hwnd)->background = classes[c].background != NULL;
    if (hwnd != 0 && SendMessageW(hwnd, 1, 0, 0) == -1) {
        DestroyWindow(hwnd);
        return 0;
    }
    return hwnd;
}

int32_t DefWindowProcW(uintptr_t hwnd, uint32_t message, uint32_t wParam, int32_t lParam)
{
    (void)hwnd, (void)message, (void)wParam, (void)lParam;
    return 0;
}

int32_t SendMessageW(uintptr_t hwnd, uint32_t message, uint32_t wParam, int32_t lParam)
{
    WINDOW *w = window_of(hwnd);
    return w != NULL ? w->proc(hwnd, message, wParam, lParam) : 0;
}

int PostMessageW(uintptr_t hwnd, uint32_t message, uint32_t wParam, int32_t lParam)
{
    if (window_of(hwnd) == NULL) {
        SetLastError(1400);  /* ERROR_INVALID_WINDOW_HANDLE */
        return 0;
    }
    SendMessageW(hwnd, message, wParam, lParam);
    return 1;
}

int InvalidateRect(uintptr_t hwnd, const RECT *rect, int erase)
{
    (void)rect, (void)erase;
    return PostMessageW(hwnd, 15, 0, 0);  /* WM_PAINT */
}

/* Sends WM_DESTROY, then the window and its memory bitmap are gone. */
int DestroyWindow(uintptr_t hwnd)
{
    WINDOW *w = window_of(hwnd);
    if (w == NULL) {
        SetLastError(1400);
        return 0;
    }
    SendMessageW(hwnd, 2, 0, 0);
    free(w->bits);
    memset(w, 0, sizeof(WINDOW));
    return 1;
}

/* Answers whether the window was visible before. */
int ShowWindow(uintptr_t hwnd, int command)
{
    WINDOW *w = window_of(hwnd);
    int was = w != NULL && w->visible;
    if (w != NULL)
        w->visible = command != 0;
    return was;
}

/* Only GWL_USERDATA (-21) is kept. */
int32_t GetWindowLongW(uintptr_t hwnd, int index)
{
    WINDOW *w = window_of(hwnd);
    if (w == NULL || index != -21) {
        SetLastError(w == NULL ? 1400 : 1413);  /* ERROR_INVALID_INDEX */
        return 0;
    }
    return w->userData;
}

int32_t SetWindowLongW(uintptr_t hwnd, int index, int32_t value)
{
    int32_t former = GetWindowLongW(hwnd, index);
    if (window_of(hwnd) != NULL && index == -21)
        window_of(hwnd)->userData = value;
    return former;
}

int GetClientRect(uintptr_t hwnd, RECT *rect)
{
    WINDOW *w = window_of(hwnd);
    if (w == NULL)
        return 0;
    rect->left = rect->top = 0;
    rect->right = w->width;
    rect->bottom = w->height;
    return 1;
}

/* The window's device context is the window itself; all of it is to be painted, and erased first
   when its class has a background. */
uintptr_t BeginPaint(uintptr_t hwnd, PAINTSTRUCT *paint)
{
    memset(paint, 0, sizeof(PAINTSTRUCT));
    if (!GetClientRect(hwnd, &paint->rcPaint))
        return 0;
    paint->hdc = hwnd;
    paint->fErase = window_of(hwnd)->background;
    if (paint->fErase)
        memset(window_of(hwnd)->bits, 0xFF, (size_t)paint->rcPaint.right * paint->rcPaint.bottom * 4);
    return hwnd;
}

int EndPaint(uintptr_t hwnd, const PAINTSTRUCT *paint)
{
    (void)paint;
    return window_of(hwnd) != NULL;
}

/* The program's own module for a null name, the only one asked for. */
void *GetModuleHandleW(const WCHAR *name)
{
    return name == NULL ? dlopen(NULL, RTLD_LAZY | RTLD_NOLOAD) : NULL;
}
