/*
 * Draws camera pixel data into a window handle through functions imported from CLIDelegate.dll.
 * The pointer RenderPixel is the core: it picks 24 or 8 bits per pixel from IsColor, asks the
 * native side for the encoded BMP length, allocates an unmanaged buffer of that size, encodes the
 * raw pixels into it as a BMP and renders it. The rotating path gets the rotated size from
 * RotateFactory, rotates into a temporary buffer and then calls the core. Byte-array overloads
 * copy into an unmanaged ImageBuffer and delegate to the pointer versions. ImageBuffer owns a
 * single HGlobal allocation and frees it on Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using Dahua.LConv;

namespace ThridLibray
{
    public class ImageBox
    {
        #region interface
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void HR_BmpRender(IntPtr pBmp, Int32 nBmp, IntPtr pWnd);
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern Int32 HR_BmpEncodeLength(Int32 width, Int32 height, Int32 depth);
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void HR_EncodeRawToBmp(IntPtr pRaw, Int32 nRaw, GvspPixelFormatType format, Int32 width, Int32 height, Int32 depth, IntPtr pBmp, Int32 nBmp);
        #endregion

        /// <summary>
        /// Only the listed Mono formats count as grayscale; every other value, pixelTypeUndefined
        /// included, is treated as color.
        /// </summary>
        public static bool IsColor(GvspPixelFormatType pt)
        {
            if (pt == GvspPixelFormatType.gvspPixelMono1p ||
                pt == GvspPixelFormatType.gvspPixelMono2p ||
                pt == GvspPixelFormatType.gvspPixelMono4p ||
                pt == GvspPixelFormatType.gvspPixelMono8 ||
                pt == GvspPixelFormatType.gvspPixelMono8S ||
                pt == GvspPixelFormatType.gvspPixelMono10 ||
                pt == GvspPixelFormatType.gvspPixelMono10Packed ||
                pt == GvspPixelFormatType.gvspPixelMono12 ||
                pt == GvspPixelFormatType.gvspPixelMono12Packed ||
                pt == GvspPixelFormatType.gvspPixelMono14 ||
                pt == GvspPixelFormatType.gvspPixelMono16)
            {
                return false;
            }
            return true;
        }
        public static void RenderPixel(IntPtr pWnd, IntPtr pPixel, int nPixel, GvspPixelFormatType pt, int nWidth, int nHeight)
        {
            try
            {
                bool bColor = IsColor(pt);
                // The depth here must match the one passed to HR_EncodeRawToBmp below, because
                // nBmp is computed for it.
                Int32 nBmp = HR_BmpEncodeLength(nWidth, nHeight, bColor ? 24 : 8);
                using (ImageBuffer bmpbuf = new ImageBuffer())
                {
                    bmpbuf.PrepareBuffer(nBmp);
                    // If nBmp is zero or negative, PrepareBuffer allocates nothing and Valid is
                    // false, so nothing is drawn.
                    if (bmpbuf.Valid)
                    {
                        HR_EncodeRawToBmp(pPixel, nPixel, pt, nWidth, nHeight, bColor ? 24 : 8, bmpbuf.Buffer, nBmp);
                        HR_BmpRender(bmpbuf.Buffer, nBmp, pWnd);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported through Catcher.Show and swallowed, so the caller sees
                // no error.
                Catcher.Show(ex);
            }
        }
        /// <summary>
        /// rotate pixel 
        /// </summary>
        /// <param name="pWnd"></param>
        /// <param name="pPixel"></param>
        /// <param name="nPixel"></param>
        /// <param name="pt"></param>
        /// <param name="nWidth"></param>
        /// <param name="nHeight"></param>
        /// <param name="angle">clock wise by 0 ~ 360</param>
        public static void RenderRotatePixel(IntPtr pWnd, IntPtr pPixel, Int32 nPixel, GvspPixelFormatType pt, Int32 nWidth, Int32 nHeight, float angle)
        {
            // The check sits outside the try, so NotSupportedException reaches the caller and is
            // not swallowed by Catcher.
            if (pt != GvspPixelFormatType.gvspPixelMono8)
            {
                throw new NotSupportedException("PixelFormat not support");
            }

            try
            {
                Int32 nRotateWidth = 0;
                Int32 nRotateHeight = 0;
                Int32 nRotateLen = 0;
                RotateFactory.RawToRawLen(nWidth, nHeight, angle, ref nRotateWidth, ref nRotateHeight);
                // One byte per pixel, which holds for Mono8, the only format accepted; for example
                // a rotated size of 480 by 640 gives 307200 bytes.
                nRotateLen = nRotateWidth * nRotateHeight;
        
                using (ImageBuffer oBuffer = new ImageBuffer())
                {
                    oBuffer.PrepareBuffer(nRotateLen);
                    if (oBuffer.Valid)
                    {
                        RotateFactory.RawToRaw(pPixel, nWidth, nHeight, angle, oBuffer.Buffer);
                        // pt is still Mono8, so the core renders at 8 bits per pixel with the
                        // rotated dimensions.
                        RenderPixel(pWnd, oBuffer.Buffer, nRotateLen, pt, nRotateWidth, nRotateHeight);
                    }
                }
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
        }
        /// <summary>
        /// Has no try block, so a null array or a failed copy throws to the caller; an empty array
        /// leaves the buffer unallocated and nothing is drawn.
        /// </summary>
        public static void RenderPixel(IntPtr pWnd, byte[] pixels, GvspPixelFormatType pt, int nWidth, int nHeight)
        {
            using (ImageBuffer buffer = new ImageBuffer())
            {
                buffer.PrepareBuffer(pixels.Length);
                if (buffer.Valid)
                {
                    Marshal.Copy(pixels, 0, buffer.Buffer, pixels.Length);
                    RenderPixel(pWnd, buffer.Buffer, pixels.Length, pt, nWidth, nHeight);
                }
            }
        }
        /// <summary>
        /// Exceptions from the copy propagate here, and so does NotSupportedException from the
        /// pointer overload.
        /// </summary>
        public static void RenderRotatePixel(IntPtr pWnd, byte[] pixels, GvspPixelFormatType pt, int nWidth, int nHeight, float angle)
        {
            using (ImageBuffer buffer = new ImageBuffer())
            {
                buffer.PrepareBuffer(pixels.Length);
                if (buffer.Valid)
                {
                    Marshal.Copy(pixels, 0, buffer.Buffer, pixels.Length);
                    RenderRotatePixel(pWnd, buffer.Buffer, pixels.Length, pt, nWidth, nHeight, angle);
                }
            }
        }
    }
    /// <summary>
    /// Owns at most one unmanaged block from Marshal.AllocHGlobal.
    /// </summary>
    public class ImageBuffer : IDisposable
    {
        private IntPtr _pBuffer = IntPtr.Zero;
        private int _nSize = 0;
        /// <summary>
        /// The setter frees the previous block before storing the new pointer, so reallocating does
        /// not leak.
        /// </summary>
        public IntPtr Buffer { get { return _pBuffer; } private set { if (_pBuffer != IntPtr.Zero) { Marshal.FreeHGlobal(_pBuffer); } _pBuffer = value; } }
        public bool Valid { get { return this.Buffer != IntPtr.Zero; } }
        public int Size { get { return _nSize; } private set { _nSize = value; } }

        private void ReAlloc(int size)
        {
            this.Size = size;
            this.Buffer = Marshal.AllocHGlobal(size);
        }
        /// <summary>
        /// Reallocates only when there is no block yet or the size differs, and old contents are
        /// not kept; for example 100 then 100 reuses the block, while 200 frees it and allocates
        /// fresh. A size of zero or less changes nothing.
        /// </summary>
        public void PrepareBuffer(int size)
        {
            if ((this.Buffer == IntPtr.Zero || this.Size != size) && size > 0)
            {
                this.ReAlloc(size);
            }
        }
        private void DeallocBuffer()
        {
            if (this.Buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.Buffer);
                this.Size = 0;
            }
        }
        #region IDisposable 成员

        /// <summary>
        /// ImageBox's using blocks depend on this to free each temporary buffer.
        /// </summary>
        public void Dispose()
        {
            this.DeallocBuffer();
        }

        #endregion
    }
}
