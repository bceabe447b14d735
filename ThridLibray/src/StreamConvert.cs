/*
 * Converts a camera image in a supported pixel format to planar YUV 4:2:0 through ImageConvert.
 * The IntPtr overload does the work: it maps the camera format to a converter format by its
 * position in gFormatTransferTbl, prepares the converter, computes strides and plane pointers for
 * source and destination, and converts into a newly allocated unmanaged buffer. The byte[]
 * overloads first copy the input into unmanaged memory, and the last one copies the result back
 * into a managed array. One ImageConvert instance is reused by every call until Dispose.
 */
using System;
using System.Text;
using Dahua.LConv;

namespace ThridLibray
{
    class StreamConvert
    {
        /// <summary>
        /// The table is searched by value, not indexed: the position of the entry equal to the
        /// camera pixel format is cast to IMGCNV_EPixelFormat, so entries must stay in that enum's
        /// order.
        /// </summary>
        static uint[] gFormatTransferTbl = {
            0,
            0x020C001E,
            0x0210001F,
            0,
            0x02180014,
            0x02180015,
            0x01080001,
            0x01100003,
            0x010C0004,
            0x01100005,
            0x010C0006,
            0x01080009,
            0x01080008,
            0x0108000B,
            0x0108000A,
            0x02300018,
            0x0220001C,
            0x01100011,
            0,
            0,
            0,
            0,
            0,
            0,
            0
        };

        /// <summary>
        /// Equals the number of entries in gFormatTransferTbl.
        /// </summary>
        const int fmt_size = 25;

        private ImageConvert m_convert = new ImageConvert();

        public bool ConvertToYUV420(IntPtr pSrc, int width, int height, GvspPixelFormatType pixFmt, out IntPtr pDst, out int nDst)
        {
            pDst = IntPtr.Zero;
            nDst = 0;
            bool bRet = false;
            try
            {
                // Array.IndexOf returns the first match; a format missing from the table gives -1
                // and an early false before any memory is allocated.
                int nIndex = System.Array.IndexOf(gFormatTransferTbl, (uint)pixFmt);
                if (nIndex < 0)
                {
                    return bRet;
                }
                IMGCNV_EPixelFormat eSrcFmt = (IMGCNV_EPixelFormat)nIndex;
                IMGCNV_EPixelFormat eDstFmt = IMGCNV_EPixelFormat.IMGCNV_PIX_FMT_YUV420P;

                if (!m_convert.Prepare(width, height, eSrcFmt, eDstFmt))
                {
                    return bRet;
                }

                // Arrays of four are passed for strides and plane addresses, and the converter
                // fills them.
                int[] iSrcStrides = new int[4];
                if (!m_convert.FillImageStride(eSrcFmt, width, iSrcStrides))
                {
                    return bRet;
                }
                int nSrcBufCnt;
                IntPtr[] pSrcPlaneAdr = new IntPtr[4];
                if (!m_convert.FillImagePointers(eSrcFmt, height, pSrc, iSrcStrides, out nSrcBufCnt, pSrcPlaneAdr))
                {
                    return false;
                }

                int[] iDstStrides = new int[4];
                if (!m_convert.FillImageStride(eDstFmt, width, iDstStrides))
                {
                    return false;
                }
                // Planar 4:2:0 takes 1.5 bytes per pixel: 640x480 gives 640*480*3/2 = 460800
                // bytes.
                int dstSize = width * height * 3 / 2;
                IntPtr pDstBuf = System.Runtime.InteropServices.Marshal.AllocHGlobal(dstSize);
                int nDstBufCnt;
                IntPtr[] pDstPlaneAdr = new IntPtr[4];
                // Every failure after the allocation frees the buffer before returning, so a false
                // result leaves no unmanaged memory with the caller.
                if (!m_convert.FillImagePointers(eDstFmt, height, pDstBuf, iDstStrides, out nDstBufCnt, pDstPlaneAdr))
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(pDstBuf);
                    return false;
                }

                if (!m_convert.Convert(pSrcPlaneAdr, iSrcStrides, pDstPlaneAdr, iDstStrides))
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(pDstBuf);
                    return false;
                }

                // On success the caller owns pDst and must release it with Marshal.FreeHGlobal;
                // nDst is its size in bytes.
                pDst = pDstBuf;
                nDst = dstSize;

                bRet = true;

                return bRet;
            }
            catch (System.Exception ex)
            {
                ThridLibray.Catcher.Show(ex);
                return bRet;
            }
        }

        public bool ConvertToYUV420(byte[] pSrc, int width, int height, GvspPixelFormatType pixFmt, out IntPtr pDst, out int nDst)
        {
            pDst = IntPtr.Zero;
            nDst = 0;
            bool bRet = false;
            try
            {
                // The managed input is copied into unmanaged memory for the pointer-based
                // overload, and that copy is freed after the conversion whether it succeeded or
                // not.
                IntPtr pSrcBuf = System.Runtime.InteropServices.Marshal.AllocHGlobal(pSrc.Length);
                System.Runtime.InteropServices.Marshal.Copy(pSrc, 0, pSrcBuf, pSrc.Length);

                bRet = ConvertToYUV420(pSrcBuf, width, height, pixFmt, out pDst, out nDst);

                System.Runtime.InteropServices.Marshal.FreeHGlobal(pSrcBuf);
       
                return bRet;
            }
            catch (System.Exception ex)
            {
                ThridLibray.Catcher.Show(ex);
                return bRet;
            }
        }

        public bool ConvertToYUV420(byte[] pSrc, int width, int height, GvspPixelFormatType pixFmt, out byte[] pDst)
        {
            pDst = null;
            IntPtr pYUVBuf = IntPtr.Zero;
            int bufSize = 0;

            bool bRet = ConvertToYUV420(pSrc, width, height, pixFmt, out pYUVBuf, out bufSize);
            if (bRet)
            {
                // The unmanaged result is copied into a new managed array and freed right away, so
                // this overload leaves no native memory with the caller.
                pDst = new byte[bufSize];
                System.Runtime.InteropServices.Marshal.Copy(pYUVBuf, pDst, 0, bufSize);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pYUVBuf);
            }

            return bRet;
        }

        public void Dispose()
        {
            if (m_convert != null)
            {
                m_convert.Dispose();
                // Later conversions reach the null m_convert, throw, and return false through
                // their catch blocks.
                m_convert = null;
            }
        }
    }
}
