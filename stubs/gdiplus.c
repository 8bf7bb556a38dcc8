/* Stand-in for Windows: the GDI+ calls the library makes. Not Windows; an image (every one is a
   bitmap) is its width, height and 32-bit ARGB pixels, read from a BMP file (24 or 32 bits a pixel,
   uncompressed) by the C library's open and read; drawing copies pixels into a window's memory
   bitmap. Status: 0 Ok, 2 InvalidParameter, 3 OutOfMemory, 10 FileNotFound, 13 UnknownImageFormat. */
#include <fcntl.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include "k32.h"

#define ARGB32 0x26200A  /* PixelFormat32bppARGB, the only format kept */

typedef struct { int width, height; uint32_t *bits; } IMAGE;
typedef struct { uintptr_t hdc; } GRAPHICS;
typedef struct { uint32_t GdiplusVersion; void *DebugEventCallback; int SuppressBackgroundThread, SuppressExternalCodecs; } STARTUP_INPUT;
typedef struct { uint32_t Width, Height; int32_t Stride; int32_t PixelFormat; void *Scan0; uintptr_t Reserved; } BITMAP_DATA;

static uint32_t started;

int GdiplusStartup(uint32_t *token, const STARTUP_INPUT *input, void *output)
{
    (void)output;
    if (input == NULL || input->GdiplusVersion != 1)
        return 2;
    *token = __atomic_add_fetch(&started, 1, __ATOMIC_SEQ_CST);
    return 0;
}

static IMAGE *new_image(int width, int height)
{
    IMAGE *image = width > 0 && height > 0 ? k32_malloc(sizeof(IMAGE)) : NULL;
    if (image != NULL && (image->bits = calloc((size_t)width * height, 4)) == NULL) {
        k32_free(image);
        image = NULL;
    }
    if (image != NULL) {
        image->width = width;
        image->height = height;
    }
    return image;
}

static uint32_t le(const uint8_t *p, int bytes)
{
    uint32_t v = 0;
    while (bytes-- > 0)
        v = v << 8 | p[bytes];
    return v;
}

int GdipLoadImageFromFile(const WCHAR *path, IMAGE **result)
{
    char *name = utf8_path(path);
    int fd = name != NULL ? open(name, O_RDONLY) : -1;
    struct stat st;
    uint8_t *file = NULL;
    int status = 13;
    free(name);
    *result = NULL;
    if (fd < 0)
        return 10;
    if (fstat(fd, &st) == 0 && st.st_size >= 54 && (file = malloc(st.st_size)) != NULL
        && read(fd, file, st.st_size) == st.st_size && file[0] == 'B' && file[1] == 'M') {
        uint32_t offset = le(file + 10, 4), bpp = le(file + 28, 2);
        int32_t width = (int32_t)le(file + 18, 4), height = (int32_t)le(file + 22, 4);
        int rows = height < 0 ? -height : height;
        size_t stride = ((size_t)width * bpp / 8 + 3) & ~(size_t)3;
        if ((bpp == 24 || bpp == 32) && le(file + 30, 4) == 0 && width > 0 && rows > 0
            && offset + stride * rows <= (uint64_t)st.st_size) {
            status = (*result = new_image(width, rows)) != NULL ? 0 : 3;
            for (int y = 0; status == 0 && y < rows; y++) {
                const uint8_t *p = file + offset + stride * (height < 0 ? y : rows - 1 - y);
                for (int x = 0; x < width; x++, p += bpp / 8)
                    (*result)->bits[y * width + x] = 0xFF000000u | p[2] << 16 | p[1] << 8 | p[0];
            }
        }
    }
    free(file);
    close(fd);
    return status;
}

int GdipGetImageWidth(const IMAGE *image, uint32_t *width)
{
    if (image == NULL)
        return 2;
    *width = image->width;
    return 0;
}

int GdipGetImageHeight(const IMAGE *image, uint32_t *height)
{
    if (image == NULL)
        return 2;
    *height = image->height;
    return 0;
}

int GdipDisposeImage(IMAGE *image)
{
    if (image == NULL)
        return 2;
    free(image->bits);
    k32_free(image);
    return 0;
}

/* A new bitmap, its pixels cleared (the library hands in no scan0 of its own). */
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, const uint8_t *scan0, IMAGE **result)
{
    (void)stride, (void)scan0;
    if (format != ARGB32 || width <= 0 || height <= 0)
        return 2;
    return (*result = new_image(width, height)) != NULL ? 0 : 3;
}

/* The whole image's pixels (the library locks no smaller rectangle), handed out in place, so what is
   written to them is kept without a copy back. */
int GdipBitmapLockBits(IMAGE *image, const void *rect, uint32_t flags, int format, BITMAP_DATA *data)
{
    (void)rect, (void)flags;
    if (image == NULL || format != ARGB32)
        return 2;
    data->Width = image->width;
    data->Height = image->height;
    data->Stride = image->width * 4;
    data->PixelFormat = format;
    data->Scan0 = image->bits;
    return 0;
}

int GdipBitmapUnlockBits(IMAGE *image, BITMAP_DATA *data)
{
    return image == NULL || data == NULL ? 2 : 0;
}

int GdipCreateFromHDC(uintptr_t hdc, GRAPHICS **result)
{
    if (window_of(hdc) == NULL)
        return 2;
    if ((*result = k32_malloc(sizeof(GRAPHICS))) == NULL)
        return 3;
    (*result)->hdc = hdc;
    return 0;
}

int GdipDeleteGraphics(GRAPHICS *graphics)
{
    if (graphics == NULL)
        return 2;
    k32_free(graphics);
    return 0;
}

/* Copies the image at its own size to (x, y) of the window's memory bitmap, clipped to it. */
int GdipDrawImageI(const GRAPHICS *graphics, const IMAGE *image, int x, int y)
{
    WINDOW *w = graphics != NULL ? window_of(graphics->hdc) : NULL;
    if (w == NULL || image == NULL)
        return 2;
    for (int row = y < 0 ? -y : 0; row < image->height && y + row < w->height; row++)
        for (int col = x < 0 ? -x : 0; col < image->width && x + col < w->width; col++)
            w->bits[(y + row) * w->width + x + col] = image->bits[row * image->width + col];
    return 0;
}
