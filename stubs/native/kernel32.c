/*
 * Stand-in for the three kernel32 memory routines ThridLibray imports (Memory.cs by
 * DllImport("kernel32"), BmpFactory.cs by DllImport("kernel32.dll")): built into libkernel32.so,
 * the name Mono resolves both to. Lengths are the callers' 32-bit ints; a negative one does
 * nothing. RtlFillMemory takes (destination, length, value), in that order.
 */
#include <string.h>

#define API __attribute__((visibility("default")))

API void RtlMoveMemory(void *dst, const void *src, int len)
{
    if (len > 0)
        memmove(dst, src, (size_t)len);
}

API void RtlFillMemory(void *dst, int len, unsigned char val)
{
    if (len > 0)
        memset(dst, val, (size_t)len);
}

API void RtlZeroMemory(void *dst, int len)
{
    if (len > 0)
        memset(dst, 0, (size_t)len);
}
