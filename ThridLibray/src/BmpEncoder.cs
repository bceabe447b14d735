using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    /// <summary>
    /// Turns a raw buffer into a Bitmap through the native BmpEncode routine, which is called
    /// twice: once to size the output, once to fill it.
    /// </summary>
    class BmpEncoder
    {
        [DllImport("CLIDelegate.dll")]
        static extern void BmpEncode(IntPtr pBmpBuf, out uint nBmp, IntPtr pYUVBuf, int nWidth, int nHeight, ImageType imageType);

        /// <summary>
        /// Maps color to the 32-bit type and mono to the 8-bit grey type.
        /// </summary>
        static ImageType getFormat(bool color)
        {
            return color ? ImageType.IT_BMP_32 : ImageType.IT_BMP_8_GAY;
        }

        public static bool ToBitmap(IntPtr pSrc, int width, int height, bool color, out Bitmap bitmap)
        {
            bitmap = null;
            try
            {
                uint nBmp = 0;
                // A null output pointer asks only for the needed byte count in nBmp, which sizes
                // the buffer allocated below.
                BmpEncode(IntPtr.Zero, out nBmp, pSrc, width, height, getFormat(color));
                IntPtr pBmp = Marshal.AllocHGlobal((int)nBmp);
                BmpEncode(pBmp, out nBmp, pSrc, width, height, getFormat(color));

                byte[] buffer = new byte[nBmp];
                Marshal.Copy(pBmp, buffer, 0, (int)nBmp);
                Marshal.FreeHGlobal(pBmp);

                using (MemoryStream stream = new MemoryStream(buffer))
                {
                    // The Bitmap is copied out of the stream-backed image so it stays usable after
                    // the stream and that image are disposed.
                    using (Image image = Image.FromStream(stream))
                        bitmap = new Bitmap(image);
                }
            }
            catch (Exception exception)
            {
                Catcher.Show(exception);
            }
            // False when encoding threw and no bitmap was made.
            return bitmap != null;
        }

        /// <summary>
        /// Copies the managed array into unmanaged memory so the pointer overload can read it; that
        /// copy is freed after the call.
        /// </summary>
        public static bool ToBitmap(byte[] pSrc, int width, int height, bool color, out Bitmap bitmap)
        {
            bitmap = null;
            bool bRet = false;
            try
            {
                int nBufSize = pSrc.Length;
                IntPtr pBmp = Marshal.AllocHGlobal(nBufSize);
                Marshal.Copy(pSrc, 0, pBmp, nBufSize);

                bRet = ToBitmap(pBmp, width, height, color, out bitmap);

                Marshal.FreeHGlobal(pBmp);
                return bRet;
            }
            catch (Exception exception)
            {
                Catcher.Show(exception);
                return bRet;
            }
        }
    }
}
