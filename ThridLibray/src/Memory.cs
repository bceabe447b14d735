/*
 * Thin wrappers over the kernel32 copy, fill and zero routines for raw unmanaged pointers, so they
 * run only on Windows. Nothing checks the pointers or lengths, so callers must own len bytes at
 * each address.
 */
using System;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    public static class Memory
    {
        [DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "RtlMoveMemory")]
        static extern void CopyMemory(IntPtr dst, IntPtr src, int len);

        [DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "RtlFillMemory")]
        static extern void FillMemory(IntPtr dst, Int32 len, byte val);

        [DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "RtlZeroMemory")]
        static extern void CleanMemory(IntPtr dst,Int32 len);
        public static void Memcpy(IntPtr dst,IntPtr src,Int32 len)
        {
            CopyMemory(dst, src, len);
        }

        /// <summary>
        /// The argument order differs from the native call, which takes the length before the
        /// value.
        /// </summary>
        public static void Memset(IntPtr dst,byte val,Int32 len)
        {
            FillMemory(dst, len, val);
        }

        public static void ZeroMemory(IntPtr dst,Int32 len)
        {
            CleanMemory(dst,len);
        }
    }
}
