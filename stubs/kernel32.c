/* Stand-in for Windows: the allocator and the memory, string and pointer functions of kernel32 and
   the MSVC runtime that the library calls. Not Windows; built with the other stubs/ files into
   libkernel32.so, which the library's dll.config maps "kernel32.dll" to. */
#define _GNU_SOURCE
#include <errno.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>
#include "k32.h"

/* The library keeps pointers in 4-byte fields, so every block it keeps comes from one region mapped
   below 2 GB. Blocks are powers of two with an 8-byte header (size class, size asked for), reused
   through a free list per class, and zero-filled when handed out. */
#define REGION_SIZE ((size_t)1 << 29)
static char *region, *top;
static uint32_t *free_lists[40];
static pthread_mutex_t heap_lock = PTHREAD_MUTEX_INITIALIZER;
static __thread uint32_t last_error;

void *k32_malloc(size_t size)
{
    uint32_t *block;
    int c = 4;
    while (((size_t)1 << c) < size + 8)
        c++;
    pthread_mutex_lock(&heap_lock);
    for (uintptr_t base = 0x10000000; !region && base < 0x40000000; base += 0x4000000) {
        void *p = mmap((void *)base, REGION_SIZE, PROT_READ | PROT_WRITE,
                       MAP_PRIVATE | MAP_ANONYMOUS | MAP_NORESERVE | MAP_FIXED_NOREPLACE, -1, 0);
        if (p != MAP_FAILED)
            region = top = p;
    }
    if ((block = free_lists[c]) != NULL) {
        free_lists[c] = *(uint32_t **)(block + 2);
    } else if (region && top + ((size_t)1 << c) <= region + REGION_SIZE) {
        block = (uint32_t *)top;
        top += (size_t)1 << c;
    }
    pthread_mutex_unlock(&heap_lock);
    if (block == NULL)
        return NULL;
    memset(block + 2, 0, ((size_t)1 << c) - 8);
    block[0] = c;
    block[1] = (uint32_t)size;
    return block + 2;
}

void k32_free(void *p)
{
    uint32_t *block = (uint32_t *)p - 2;
    if (p == NULL)
        return;
    pthread_mutex_lock(&heap_lock);
    *(uint32_t **)p = free_lists[block[0]];
    free_lists[block[0]] = block;
    pthread_mutex_unlock(&heap_lock);
}

void *k32_calloc(size_t count, size_t size) { return k32_malloc(count * size); }
void *k32_new(uint32_t size) { return k32_malloc(size); }
void k32_delete(void *p) { k32_free(p); }

void *_recalloc(void *p, size_t count, size_t size)
{
    uint32_t *block = (uint32_t *)p - 2;
    size_t bytes = count * size;
    void *q;
    if (p == NULL)
        return k32_malloc(bytes);
    if (bytes + 8 <= ((size_t)1 << block[0])) {
        if (bytes > block[1])
            memset((char *)p + block[1], 0, bytes - block[1]);
        block[1] = (uint32_t)bytes;
        return p;
    }
    if ((q = k32_malloc(bytes)) != NULL) {
        memcpy(q, p, block[1]);
        k32_free(p);
    }
    return q;
}

int k32_memcpy_s(void *dest, size_t size, const void *src, size_t count)
{
    if (count == 0)
        return 0;
    if (dest == NULL)
        return EINVAL;
    if (src == NULL || size < count) {
        memset(dest, 0, size);
        return src == NULL ? EINVAL : ERANGE;
    }
    memcpy(dest, src, count);
    return 0;
}

int wmemcpy_s(WCHAR *dest, size_t size, const WCHAR *src, size_t count)
{
    return k32_memcpy_s(dest, size * 2, src, count * 2);
}

int lstrlenW(const WCHAR *s)
{
    int n = 0;
    while (s != NULL && s[n] != 0)
        n++;
    return n;
}

int lstrlenA(const char *s) { return s == NULL ? 0 : (int)strlen(s); }

int wcscpy_s(WCHAR *dest, size_t size, const WCHAR *src)
{
    size_t n;
    if (dest == NULL || size == 0)
        return EINVAL;
    if (src == NULL) {
        dest[0] = 0;
        return EINVAL;
    }
    if ((n = (size_t)lstrlenW(src)) >= size) {
        dest[0] = 0;
        return ERANGE;
    }
    memcpy(dest, src, (n + 1) * 2);
    return 0;
}

uint32_t GetLastError(void) { return last_error; }
void SetLastError(uint32_t error) { last_error = error; }
void *EncodePointer(void *p) { return p; }
void *DecodePointer(void *p) { return p; }
void k32_container_base0_destroy(void *p) { (void)p; }
int32_t InterlockedDecrement(int32_t *p) { return __atomic_sub_fetch(p, 1, __ATOMIC_SEQ_CST); }

int CloseHandle(HANDLE_OBJECT *h)
{
    if (h == NULL || (h->kind != HANDLE_FILE && h->kind != HANDLE_EVENT))
        return 0;
    if (h->kind == HANDLE_FILE)
        close(h->value);
    h->kind = 0;
    k32_free(h);
    return 1;
}
