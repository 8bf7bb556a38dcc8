/* Stand-in for Windows: the shell's folder dialog (shell32) and CoTaskMemFree (ole32) the library
   calls. Not Windows; with no one to press its buttons, the dialog is a window of the stand-in that
   calls the caller's callback with BFFM_INITIALIZED, keeps the existing folder BFFM_SETSELECTIONW
   selects, and closes as if OK were pressed: answering an item list for that folder, or null
   (cancelled) when none is selected. An item list here holds one item: the folder's path. */
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include "k32.h"

typedef int32_t (*BFFCALLBACK)(uintptr_t hwnd, uint32_t message, int32_t lParam, int32_t lpData);
typedef struct {
    uintptr_t hwndOwner;
    void *pidlRoot;
    WCHAR *pszDisplayName;
    const WCHAR *lpszTitle;
    uint32_t ulFlags;
    BFFCALLBACK lpfn;
    intptr_t lParam;
    int iImage;
} BROWSEINFOW;

int lstrlenW(const WCHAR *s);

/* BFFM_SETSELECTIONW (1127) with wParam TRUE: lParam points to a path; an existing folder's becomes
   the selection, a copy kept in the dialog's user data. WM_DESTROY lets it go. */
static int32_t dialog_proc(uintptr_t hwnd, uint32_t message, uint32_t wParam, int32_t lParam)
{
    WINDOW *w = window_of(hwnd);
    const WCHAR *path = (const WCHAR *)(uintptr_t)(uint32_t)lParam;
    char *name = message == 1127 && wParam && path != NULL ? utf8_path(path) : NULL;
    struct stat st;
    WCHAR *copy = NULL;
    int selected = name != NULL && stat(name, &st) == 0 && S_ISDIR(st.st_mode)
                   && (copy = k32_malloc((lstrlenW(path) + 1) * 2)) != NULL;
    free(name);
    if (selected || message == 2) {
        k32_free((void *)(uintptr_t)(uint32_t)w->userData);
        w->userData = (int32_t)(uintptr_t)copy;
    }
    if (selected)
        memcpy(copy, path, (lstrlenW(path) + 1) * 2);
    return selected;
}

void *SHBrowseForFolderW(const BROWSEINFOW *info)
{
    uintptr_t dialog = make_window(dialog_proc, info->hwndOwner, 0, 0, 1);
    const WCHAR *path;
    uint16_t *list = NULL;
    if (dialog == 0)
        return NULL;
    if (info->lpfn != NULL)
        info->lpfn(dialog, 1, 0, (int32_t)info->lParam);  /* BFFM_INITIALIZED */
    path = (const WCHAR *)(uintptr_t)(uint32_t)window_of(dialog)->userData;
    if (path != NULL && (list = k32_malloc((lstrlenW(path) + 1) * 2 + 4)) != NULL) {
        list[0] = (uint16_t)((lstrlenW(path) + 1) * 2 + 2);  /* the item's size; a 0 size ends the list */
        memcpy(list + 1, path, (lstrlenW(path) + 1) * 2);
    }
    DestroyWindow(dialog);
    return list;
}

/* Copies the folder's path to path (MAX_PATH characters). */
int SHGetPathFromIDListW(const uint16_t *list, WCHAR *path)
{
    if (list == NULL || list[0] < 4 || list[0] > 2 + 260 * 2) {
        if (path != NULL)
            path[0] = 0;
        return 0;
    }
    memcpy(path, list + 1, list[0] - 2);
    return 1;
}

void CoTaskMemFree(void *p) { k32_free(p); }
