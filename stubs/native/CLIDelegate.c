/*
 * Stand-in for CLIDelegate.dll, the camera SDK's native image library, which ThridLibray
 * calls by DllImport("CLIDelegate.dll") (RGBFactory, RotateFactory, ImageBox). Built into
 * libCLIDelegate.so, the name Mono resolves that import to. Only the functions the public
 * classes reach, written from their callers:
 *   - decoding GVSP raw frames into packed BGR24 (stride width*3) or Mono8 (stride width) rows;
 *   - clockwise rotation by any angle, nearest pixel, into the rotated bounding box;
 *   - DIBs (BITMAPINFOHEADER, 256-grey palette for 8 bits, bottom-up rows padded to 4 bytes)
 *     and whole BMP files (the same behind a BITMAPFILEHEADER);
 *   - HR_BmpRender: draws nothing; writes the BMP to $CLIDELEGATE_RENDER_FILE when set.
 * Pixel formats are the GigE Vision (PFNC) codes; bits 16-23 of a code give its bits per pixel.
 * Grey from colour is BT.601 luma, (77 R + 150 G + 29 B + 128) >> 8. 10-bit samples keep their
 * top 8 bits. A format not known, or a buffer too small, leaves the output untouched.
 */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define API __attribute__((visibility("default")))
typedef uint8_t u8;

enum {
    MONO8 = 0x01080001, MONO10 = 0x01100003, MONO10P = 0x010C0004,
    BAYRG8 = 0x01080009, BAYGB8 = 0x0108000A, BAYBG8 = 0x0108000B,
    BAYRG10 = 0x0110000D, BAYGB10 = 0x0110000E, BAYRG10P = 0x010C0027, BAYGB10P = 0x010C0028,
    RGB8 = 0x02180014, BGR8 = 0x02180015, UYVY = 0x0210001F
};

/* Colour (0 B, 1 G, 2 R) of the sites (0,0) (1,0) (0,1) (1,1) of a Bayer tile; NULL if not Bayer. */
static const char *bayer_tile(unsigned fmt)
{
    switch (fmt) {
    case BAYRG8: case BAYRG10: case BAYRG10P: return "\2\1\1\0";
    case BAYGB8: case BAYGB10: case BAYGB10P: return "\1\0\2\1";
    case BAYBG8: return "\0\1\1\2";
    default: return NULL;
    }
}

static int known(unsigned fmt)
{
    return fmt == MONO8 || fmt == MONO10 || fmt == MONO10P || fmt == RGB8 || fmt == BGR8 ||
           fmt == UYVY || bayer_tile(fmt) != NULL;
}

static int row_bytes(unsigned fmt, int width) { return (int)(((long)width * ((fmt >> 16) & 0xFF) + 7) / 8); }

static u8 luma(const u8 *bgr) { return (u8)((77 * bgr[2] + 150 * bgr[1] + 29 * bgr[0] + 128) >> 8); }

static u8 clamp(double v) { return (u8)(v < 0 ? 0 : v > 255 ? 255 : v + 0.5); }

/* The 8-bit sample x of a one-channel row (Mono or Bayer, 8, 10 or 10 packed bits). */
static u8 sample(unsigned fmt, const u8 *row, int x)
{
    switch ((fmt >> 16) & 0xFF) {
    case 8: return row[x];
    case 16: return (u8)((row[2 * x] | row[2 * x + 1] << 8) >> 2);
    default: return row[x / 2 * 3 + (x & 1) * 2]; /* GVSP 10 packed: 3 bytes hold 2 pixels */
    }
}

/* Bilinear demosaic of an 8-bit Bayer plane: a site keeps its own colour and averages the
 * neighbours of that colour in its 3x3 window for the two others. */
static void demosaic(const u8 *s, int w, int h, const char *tile, u8 *bgr)
{
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++) {
            int sum[3] = {0, 0, 0}, n[3] = {0, 0, 0}, own = tile[(y & 1) * 2 + (x & 1)];
            for (int j = y - 1; j <= y + 1; j++)
                for (int i = x - 1; i <= x + 1; i++)
                    if (i >= 0 && j >= 0 && i < w && j < h) {
                        int c = tile[(j & 1) * 2 + (i & 1)];
                        sum[c] += s[j * w + i];
                        n[c]++;
                    }
            u8 *p = bgr + ((long)y * w + x) * 3;
            for (int c = 0; c < 3; c++)
                p[c] = c == own ? s[y * w + x] : n[c] ? (u8)((sum[c] + n[c] / 2) / n[c]) : 0;
        }
}

/* Decodes a raw frame (rows of row_bytes + padx bytes) into packed rows of bpp bytes a pixel
 * (3: BGR24, 1: Mono8). nraw < 0 skips the source length check. Returns 0 if nothing written. */
static int decode(const u8 *raw, long nraw, int w, int h, int padx, unsigned fmt, int bpp, u8 *dst, long ndst)
{
    if (!raw || !dst || w <= 0 || h <= 0 || padx < 0 || (bpp != 1 && bpp != 3) || !known(fmt) ||
        (fmt == UYVY && w % 2))
        return 0;
    long stride = row_bytes(fmt, w) + padx;
    if ((nraw >= 0 && nraw < stride * (h - 1) + row_bytes(fmt, w)) || ndst < (long)w * h * bpp)
        return 0;
    const char *tile = bayer_tile(fmt);
    u8 *bgr = malloc((size_t)w * h * 3);
    if (!bgr)
        return 0;
    if (tile || fmt == MONO8 || fmt == MONO10 || fmt == MONO10P) {
        u8 *s = malloc((size_t)w * h);
        if (!s) { free(bgr); return 0; }
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                s[(long)y * w + x] = sample(fmt, raw + y * stride, x);
        if (tile)
            demosaic(s, w, h, tile, bgr);
        else if (bpp == 1) {
            memcpy(dst, s, (size_t)w * h);
            free(s); free(bgr);
            return 1;
        } else
            for (long i = 0; i < (long)w * h; i++)
                memset(bgr + i * 3, s[i], 3);
        free(s);
    } else
        for (int y = 0; y < h; y++) {
            const u8 *r = raw + y * stride;
            for (int x = 0; x < w; x++) {
                u8 *p = bgr + ((long)y * w + x) * 3;
                if (fmt == UYVY) { /* U Y0 V Y1 for each pair of pixels, BT.601 */
                    const u8 *q = r + x / 2 * 4;
                    double Y = q[1 + (x & 1) * 2], U = q[0] - 128.0, V = q[2] - 128.0;
                    p[0] = clamp(Y + 1.772 * U);
                    p[1] = clamp(Y - 0.344136 * U - 0.714136 * V);
                    p[2] = clamp(Y + 1.402 * V);
                } else {
                    const u8 *q = r + x * 3;
                    int rgb = fmt == RGB8;
                    p[0] = q[rgb ? 2 : 0]; p[1] = q[1]; p[2] = q[rgb ? 0 : 2];
                }
            }
        }
    if (bpp == 3)
        memcpy(dst, bgr, (size_t)w * h * 3);
    else
        for (long i = 0; i < (long)w * h; i++)
            dst[i] = fmt == UYVY ? raw[(i / w) * stride + (i % w) / 2 * 4 + 1 + (i % w & 1) * 2] : luma(bgr + i * 3);
    free(bgr);
    return 1;
}

API int HR_RGBEncodeLength(int width, int height, int depth)
{
    return width > 0 && height > 0 && (depth == 8 || depth == 24) ? width * height * (depth / 8) : 0;
}

API void HR_DecodeRawToBGR24(void *raw, int nraw, int w, int h, unsigned fmt, int depth, void *rgb, int nrgb)
{
    decode(raw, nraw, w, h, 0, fmt, depth == 24 ? 3 : depth == 8 ? 1 : 0, rgb, nrgb);
}

API void HR_DecodeRawToMono8(void *raw, int nraw, int w, int h, int padx, int pady, unsigned fmt, void *dst, int ndst)
{
    (void)pady; /* padding Y trails the last row: nothing to skip */
    decode(raw, nraw, w, h, padx, fmt, 1, dst, ndst);
}

#define BAYER(name, fmt)                                                                     \
    API int HR_##name##ToBGR24(void *raw, void *rgb, int w, int h)                           \
    { return decode(raw, -1, w, h, 0, fmt, 3, rgb, (long)w * h * 3) ? 0 : -1; }             \
    API int HR_##name##ToMono8(void *raw, void *dst, int w, int h, int padx, int pady)       \
    { (void)pady; return decode(raw, -1, w, h, padx, fmt, 1, dst, (long)w * h) ? 0 : -1; }
BAYER(BayerRG8, BAYRG8)
BAYER(BayerGB8, BAYGB8)
BAYER(BayerBG8, BAYBG8)

/* ---- rotation ---- */

/* cos and sin of a clockwise angle in degrees, exact at multiples of 90. */
static void turn(float angle, double *c, double *s)
{
    double a = fmod((double)angle, 360.0);
    if (a < 0)
        a += 360.0;
    if (fmod(a, 90.0) == 0) {
        static const int C[] = {1, 0, -1, 0}, S[] = {0, 1, 0, -1};
        *c = C[(int)(a / 90)]; *s = S[(int)(a / 90)];
    } else {
        *c = cos(a * M_PI / 180); *s = sin(a * M_PI / 180);
    }
}

static void rotated_size(int w, int h, float angle, int *nw, int *nh)
{
    double c, s;
    turn(angle, &c, &s);
    *nw = (int)ceil(fabs(w * c) + fabs(h * s) - 1e-6);
    *nh = (int)ceil(fabs(w * s) + fabs(h * c) - 1e-6);
}

/* Rotates packed rows (bpp bytes a pixel) about the centre into an nw x nh packed image; a
 * destination pixel whose source falls outside the image is black. */
static void rotate(const u8 *src, int w, int h, int bpp, float angle, u8 *dst, int nw, int nh)
{
    double c, s;
    turn(angle, &c, &s);
    for (int y = 0; y < nh; y++)
        for (int x = 0; x < nw; x++) {
            double dx = x + 0.5 - nw / 2.0, dy = y + 0.5 - nh / 2.0;
            double sx = floor(dx * c + dy * s + w / 2.0), sy = floor(-dx * s + dy * c + h / 2.0);
            u8 *p = dst + ((long)y * nw + x) * bpp;
            if (sx >= 0 && sy >= 0 && sx < w && sy < h)
                memcpy(p, src + ((long)sy * w + (long)sx) * bpp, bpp);
            else
                memset(p, 0, bpp);
        }
}

API void HR_RotateRawToRawLen(int w, int h, float angle, int *nw, int *nh)
{
    if (w > 0 && h > 0 && nw && nh)
        rotated_size(w, h, angle, nw, nh);
}

/* Raw here is Mono8, one byte a pixel (ImageBox renders only Mono8 rotated). */
API void HR_RotationRawToRaw(void *raw, int w, int h, float angle, void *dst)
{
    int nw, nh;
    if (!raw || !dst || w <= 0 || h <= 0)
        return;
    rotated_size(w, h, angle, &nw, &nh);
    rotate(raw, w, h, 1, angle, dst, nw, nh);
}

/* ---- DIB and BMP ---- */

static void put16(u8 *p, int v) { p[0] = (u8)v; p[1] = (u8)(v >> 8); }
static void put32(u8 *p, long v) { put16(p, (int)(v & 0xFFFF)); put16(p + 2, (int)(v >> 16 & 0xFFFF)); }
static long get32(const u8 *p) { return (int32_t)(p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24); }

static long dib_stride(int w, int depth) { return ((long)w * depth / 8 + 3) & ~3L; }

static long dib_len(int w, int h, int depth)
{
    if (w <= 0 || h <= 0 || (depth != 8 && depth != 24))
        return 0;
    return 40 + (depth == 8 ? 1024 : 0) + dib_stride(w, depth) * h;
}

/* Writes a DIB (info header, grey palette for 8 bits, bottom-up padded rows) of packed rows. */
static void dib_write(const u8 *pix, int w, int h, int depth, u8 *out)
{
    long stride = dib_stride(w, depth), row = (long)w * depth / 8;
    u8 *bits = out + 40 + (depth == 8 ? 1024 : 0);
    memset(out, 0, 40);
    put32(out, 40); put32(out + 4, w); put32(out + 8, h);
    put16(out + 12, 1); put16(out + 14, depth); put32(out + 20, stride * h);
    put32(out + 24, 2835); put32(out + 28, 2835); /* 72 dpi */
    if (depth == 8) {
        put32(out + 32, 256);
        for (int i = 0; i < 256; i++)
            memset(out + 40 + i * 4, i, 3), out[40 + i * 4 + 3] = 0;
    }
    for (int y = 0; y < h; y++) {
        u8 *r = bits + (long)(h - 1 - y) * stride;
        memcpy(r, pix + (long)y * row, (size_t)row);
        memset(r + row, 0, (size_t)(stride - row));
    }
}

API int HR_RotateRawToDIBLen(int w, int h, int depth, float angle)
{
    int nw = 0, nh = 0;
    HR_RotateRawToRawLen(w, h, angle, &nw, &nh);
    return (int)dib_len(nw, nh, depth);
}

static void raw_to_dib(const u8 *raw, int w, int h, int depth, float angle, u8 *dib)
{
    int nw, nh;
    rotated_size(w, h, angle, &nw, &nh);
    u8 *tmp = malloc((size_t)nw * nh * (depth / 8));
    if (!tmp)
        return;
    rotate(raw, w, h, depth / 8, angle, tmp, nw, nh);
    dib_write(tmp, nw, nh, depth, dib);
    free(tmp);
}

API void HR_RotateRawToDIB(void *raw, int w, int h, int depth, float angle, void *dib)
{
    if (raw && dib && dib_len(w, h, depth))
        raw_to_dib(raw, w, h, depth, angle, dib);
}

/* Reads a DIB's size and depth; returns the offset of its rows, or 0 if it is not one we read. */
static long dib_read(const u8 *dib, long n, int *w, int *h, int *depth)
{
    if (!dib || n < 40 || get32(dib) < 40)
        return 0;
    *w = (int)get32(dib + 4);
    *h = (int)get32(dib + 8);
    *depth = dib[14] | dib[15] << 8;
    long colors = *depth == 8 ? (get32(dib + 32) > 0 && get32(dib + 32) < 256 ? get32(dib + 32) : 256) : 0;
    long off = get32(dib) + colors * 4;
    if (*h < 0 || !dib_len(*w, *h, *depth) || get32(dib + 16) != 0 || off + dib_stride(*w, *depth) * *h > n)
        return 0; /* top-down or compressed DIBs are not read */
    return off;
}

API int HR_RotateDIBToDIBLen(void *dib, int n, float angle)
{
    int w, h, depth;
    if (!dib_read(dib, n, &w, &h, &depth))
        return 0;
    return HR_RotateRawToDIBLen(w, h, depth, angle);
}

API void HR_RotateDIBToDIB(void *src, int n, float angle, void *dst)
{
    int w, h, depth;
    long off = dib_read(src, n, &w, &h, &depth);
    if (!off || !dst)
        return;
    long row = (long)w * depth / 8, stride = dib_stride(w, depth);
    u8 *pix = malloc((size_t)row * h);
    if (!pix)
        return;
    for (int y = 0; y < h; y++) /* bottom-up padded rows to top-down packed ones */
        memcpy(pix + (long)y * row, (u8 *)src + off + (long)(h - 1 - y) * stride, (size_t)row);
    raw_to_dib(pix, w, h, depth, angle, dst);
    free(pix);
    if (depth == 8) /* keep the source's palette */
        memcpy((u8 *)dst + 40, (u8 *)src + get32(src), (size_t)(off - get32(src)));
}

API int HR_BmpEncodeLength(int w, int h, int depth)
{
    long n = dib_len(w, h, depth);
    return n ? (int)(14 + n) : 0;
}

API void HR_EncodeRawToBmp(void *raw, int nraw, unsigned fmt, int w, int h, int depth, void *bmp, int nbmp)
{
    long n = HR_BmpEncodeLength(w, h, depth);
    if (!n || !bmp || nbmp < n)
        return;
    u8 *pix = malloc((size_t)w * h * (depth / 8)), *out = bmp;
    if (pix && decode(raw, nraw, w, h, 0, fmt, depth / 8, pix, (long)w * h * (depth / 8))) {
        out[0] = 'B'; out[1] = 'M';
        put32(out + 2, n); put32(out + 6, 0);
        put32(out + 10, 14 + 40 + (depth == 8 ? 1024 : 0));
        dib_write(pix, w, h, depth, out + 14);
    }
    free(pix);
}

API void HR_BmpRender(void *bmp, int nbmp, void *wnd)
{
    (void)wnd;
    const char *path = getenv("CLIDELEGATE_RENDER_FILE");
    FILE *f;
    if (!bmp || nbmp <= 0 || !path || !*path || !(f = fopen(path, "wb")))
        return;
    fwrite(bmp, 1, (size_t)nbmp, f);
    fclose(f);
}
