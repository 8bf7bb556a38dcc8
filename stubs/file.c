/* Stand-in for Windows: the file functions of kernel32 the library calls, handing on to the C
   library's open, read, write and close. Not Windows; a file is a handle of the stand-in. */
#include <fcntl.h>
#include <stdlib.h>
#include <sys/stat.h>
#include <unistd.h>
#include "k32.h"

HANDLE_OBJECT *CreateFileW(const WCHAR *path, uint32_t access, uint32_t share, void *security,
                           uint32_t disposition, uint32_t attributes, void *templateFile)
{
    char *name = utf8_path(path);
    int mode = (access & 0x40000000) ? ((access & 0x80000000) ? O_RDWR : O_WRONLY) : O_RDONLY;
    int fd = -1;
    HANDLE_OBJECT *h;
    (void)share, (void)security, (void)attributes, (void)templateFile;
    if (name != NULL)
        fd = open(name, mode | (disposition == 3 ? 0 : O_CREAT), 0644);  /* 3: OPEN_EXISTING */
    free(name);
    if (fd < 0 || (h = k32_malloc(sizeof(HANDLE_OBJECT))) == NULL) {
        SetLastError(2);  /* ERROR_FILE_NOT_FOUND */
        if (fd >= 0)
            close(fd);
        return (HANDLE_OBJECT *)-1;
    }
    h->kind = HANDLE_FILE;
    h->value = fd;
    return h;
}

uint32_t GetFileSize(HANDLE_OBJECT *h, uint32_t *high)
{
    struct stat st;
    if (fstat(h->value, &st) != 0)
        return 0xFFFFFFFFu;
    if (high != NULL)
        *high = (uint32_t)((uint64_t)st.st_size >> 32);
    return (uint32_t)st.st_size;
}

int ReadFile(HANDLE_OBJECT *h, void *buffer, uint32_t count, uint32_t *read_, void *overlapped)
{
    uint32_t done = 0;
    ssize_t n = 1;
    (void)overlapped;
    while (done < count && (n = read(h->value, (char *)buffer + done, count - done)) > 0)
        done += (uint32_t)n;
    if (read_ != NULL)
        *read_ = done;
    return n >= 0;
}

int FlushFileBuffers(HANDLE_OBJECT *h) { return fsync(h->value) == 0; }
