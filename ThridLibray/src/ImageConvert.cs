/*
 * Wraps the native pixel-format converter in ImageConvertmd.dll. The structs mirror its parameter
 * layouts with Pack 1: the open parameters carry the size and the source and target formats, and
 * the input and output parameters each carry four plane pointers and four strides inline.
 * ImageConvert holds one native handle: Prepare opens it, FillImageStride and FillImagePointers
 * compute per-plane strides and plane addresses within a buffer, Convert runs on the handle, and
 * Dispose closes it. Each wrapper turns the native result into a bool and reports exceptions
 * through Catcher.Show, returning false.
 */
using System;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    /// <summary>
    /// Field order and Pack 1 set the marshalled layout, so reordering fields changes what the
    /// native side reads.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct IMGCNV_SOpenParam
    {
        int nWidth;
        int nHeight;
        IMGCNV_EPixelFormat srcFormat;
        IMGCNV_EPixelFormat dstFormat;

        public IMGCNV_SOpenParam(int width, int height, IMGCNV_EPixelFormat srcFmt, IMGCNV_EPixelFormat dstFmt)
        {
            nWidth = width;
            nHeight = height;
            srcFormat = srcFmt;
            dstFormat = dstFmt;
        }
    }
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ImgConvertInputParam
    {
        /// <summary>
        /// ByValArray with SizeConst 4 marshals the array inline as exactly four entries; an array
        /// with fewer than four elements fails to marshal.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        IntPtr[] pData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        int[] stride;
        public ImgConvertInputParam([In, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] IntPtr[] data, Int32[] strides)
        {
            // The arrays are cloned, so later changes by the caller do not alter this parameter; a
            // null argument throws here.
            pData = data.Clone() as IntPtr[];
            stride = strides.Clone() as int[];
        }
    }
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ImgConvertOutputParam
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        IntPtr[] pData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        int[] stride;
        public ImgConvertOutputParam([In, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] IntPtr[] data, Int32[] strides)
        {
            pData = data.Clone() as IntPtr[];
            stride = strides.Clone() as int[];
        }
    }
    internal class ImageConvert
    {
        #region interface
        [DllImport("ImageConvertmd.dll")]
        private static extern IMGCNV_ERR IMGCNV_open(ref IMGCNV_SOpenParam pOpenParam, out IntPtr pHandle);
        [DllImport("ImageConvertmd.dll")]
        private static extern IMGCNV_ERR IMGCNV_convert(IntPtr hHandle, ref ImgConvertInputParam pParamIn, ref ImgConvertOutputParam pPapramOut);
        [DllImport("ImageConvertmd.dll")]
        private static extern IMGCNV_ERR IMGCNV_close(IntPtr hHandle);
        [DllImport("ImageConvertmd.dll")]
        private static extern IMGCNV_ERR IMGCNV_fillImageStride(IMGCNV_EPixelFormat pixFmt, Int32 width, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] Int32[] stride);
        [DllImport("ImageConvertmd.dll")]
        private static extern IMGCNV_ERR IMGCNV_fillImagePointers(IMGCNV_EPixelFormat pixFmt, Int32 height, IntPtr ptr, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] Int32[] stride, out Int32 pBufferLen, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] IntPtr[] data);
        #endregion

        /// <summary>
        /// True only between a successful Prepare and Dispose.
        /// </summary>
        private bool m_isReady = false;
        private IntPtr m_handle = IntPtr.Zero;

        public bool IsReady { get { return m_isReady; } }

        /// <summary>
        /// The size and both formats are fixed when the handle is opened; handling a different size
        /// needs Dispose followed by Prepare.
        /// </summary>
        public bool Prepare(int width, int height, IMGCNV_EPixelFormat srcFmt, IMGCNV_EPixelFormat dstFmt)
        {
            bool ret = false;
            try
            {
                // A second Prepare returns false even though the handle opened earlier stays
                // usable.
                if (m_isReady)
                {
                    return ret;
                }
                IMGCNV_SOpenParam param = new IMGCNV_SOpenParam(width, height, srcFmt, dstFmt);
                // Both ret and m_isReady take the native success result, so a failed open leaves
                // the object not ready.
                ret = m_isReady = IMGCNV_open(ref param, out m_handle) == IMGCNV_ERR.GCNV_SUCCESS;
                return ret;
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
                return ret;
            }
        }
        /// <summary>
        /// The native call writes per-plane strides for the format and width into the caller's
        /// array, which should have four entries.
        /// </summary>
        public bool FillImageStride(IMGCNV_EPixelFormat pixFmt, Int32 width, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] Int32[] stride)
        {
            bool ret = false;
            try
            {
                ret = IMGCNV_fillImageStride(pixFmt, width, stride) == IMGCNV_ERR.GCNV_SUCCESS;
                return ret;
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
                return ret;
            }
        }
        /// <summary>
        /// fill in the point addresses
        /// </summary>
        /// <param name="pixFmt"></param>
        /// <param name="height"></param>
        /// <param name="ptr"></param>
        /// <param name="stride"></param>
        /// <param name="bufLen"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool FillImagePointers(IMGCNV_EPixelFormat pixFmt, Int32 height, IntPtr ptr, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] Int32[] stride, out Int32 bufLen, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] IntPtr[] data)
        {
            // bufLen is assigned before the try because an out parameter must be set on the catch
            // path as well.
            bool ret = false;
            bufLen = 0;
            try
            {
                // Using the strides, the native side lays the planes out inside ptr, writes the
                // total length to bufLen and the plane start addresses to data.
                ret = IMGCNV_fillImagePointers(pixFmt, height, ptr, stride, out bufLen, data) == IMGCNV_ERR.GCNV_SUCCESS;
                return ret;
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
                return ret;
            }
        }
        /// <summary>
        /// Runs on m_handle, so Prepare must have succeeded first.
        /// </summary>
        public bool Convert(IntPtr[] pSrc, [In, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] Int32[] srcStride, IntPtr[] pDst, [In, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] Int32[] dstStride)
        {
            bool ret = false;
            try
            {
                ImgConvertInputParam pInput = new ImgConvertInputParam(pSrc, srcStride);
                ImgConvertOutputParam pOutput = new ImgConvertOutputParam(pDst, dstStride);
                ret = IMGCNV_convert(m_handle, ref pInput, ref pOutput) == IMGCNV_ERR.GCNV_SUCCESS;
                return ret;
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
                return ret;
            }
        }
        public void Dispose()
        {
            // m_isReady is cleared after closing, so a second Dispose does nothing and Prepare can
            // open again.
            if (m_isReady)
            {
                // The handle is cleared and the flag reset, so a second Dispose does nothing and
                // Prepare can open again.
                ImageConvert.IMGCNV_close(m_handle);
                m_handle = IntPtr.Zero;
                m_isReady = false;
            }
        }
    }
}
