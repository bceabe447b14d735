using System;
using System.Runtime.InteropServices;
using Dahua.LConv;

namespace ThridLibray
{
    public class RGBFactory
    {
        #region Dll Import
        /// <summary>
        /// Raw图转换为BGR、Mono图
        /// </summary>
        /// <param name="pRawBuffer">待转换原始数据</param>
        /// <param name="nRawSize">原始数据长度</param>
        /// <param name="nWidth">原始图宽度</param>
        /// <param name="nHeight">原始图高度</param>
        /// <param name="pt">原始图像格式</param>
        /// <param name="depth">转换后图片BPP</param>
        /// <param name="pRGB">转换后BMP文件内存指针</param>
        /// <param name="nRGBSize">转换后BMP文件长度</param>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern void HR_DecodeRawToBGR24(IntPtr pRawBuffer, int nRawSize, int nWidth, int nHeight, GvspPixelFormatType pt, int depth, IntPtr pRGB, int nRGBSize);

        /// <param name="pRawBuffer">待转换原始图像指针</param>
        /// <param name="nRawSize">原始图像长度</param>
        /// <param name="nWidth">原始图像宽度</param>
        /// <param name="nHeight">原始图像高度</param>
        /// <param name="nPaddingX">宽度补偿系数</param>
        /// <param name="nPaddingY">高度补偿系数</param>
        /// <param name="pt">图像格式</param>
        /// <param name="pDst">目标图像指针</param>
        /// <param name="nDstSize">目标图像长度信息</param>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern void HR_DecodeRawToMono8(IntPtr pRawBuffer, int nRawSize, int nWidth, int nHeight, int nPaddingX, int nPaddingY, GvspPixelFormatType pt, IntPtr pDst, int nDstSize);

        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern void HR_Bayer8EncodeLen(int nSrc);

        /// <summary>
        /// BayerGB8格式数据转换为彩色图
        /// </summary>
        /// <param name="pRaw">原始数据指针</param>
        /// <param name="pRGB">目标图片缓存指针</param>
        /// <param name="width">图片宽度</param>
        /// <param name="height">图片高度</param>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern int HR_BayerGB8ToBGR24(IntPtr pRaw, IntPtr pRGB, int width, int height);

        /// <summary>
        /// BayerRG8格式数据转换为彩色图
        /// </summary>
        /// <param name="pRaw">原始数据指针</param>
        /// <param name="pRGB">目标图片缓存指针</param>
        /// <param name="width">图片宽度</param>
        /// <param name="height">图片高度</param>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern int HR_BayerRG8ToBGR24(IntPtr pRaw, IntPtr pRGB, int width, int height);

        /// <summary>
        /// BayerBG8格式数据转换为彩色图
        /// </summary>
        /// <param name="pRaw">原始数据指针</param>
        /// <param name="pRGB">目标图片缓存指针</param>
        /// <param name="width">图片宽度</param>
        /// <param name="height">图片高度</param>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern int HR_BayerBG8ToBGR24(IntPtr pRaw, IntPtr pRGB, int width, int height);

        /// <summary>
        /// BayerGB8格式数据转换为单色图
        /// </summary>
        /// <param name="pRaw">原始数据指针</param>
        /// <param name="pDst">目标图片缓存指针</param>
        /// <param name="width">图片宽度</param>
        /// <param name="height">图片高度</param>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern int HR_BayerGB8ToMono8(IntPtr pRaw, IntPtr pDst, int width, int height, int nPaddingX, int nPaddingY);

        /// <summary>
        /// BayerRG8格式数据转换为单色图
        /// </summary>
        /// <param name="pRaw">原始数据指针</param>
        /// <param name="pDst">目标图片缓存指针</param>
        /// <param name="width">图片宽度</param>
        /// <param name="height">图片高度</param>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern int HR_BayerRG8ToMono8(IntPtr pRaw, IntPtr pDst, int width, int height, int nPaddingX, int nPaddingY);

        /// <summary>
        /// BayerBG8格式数据转换为单色图
        /// </summary>
        /// <param name="pRaw">原始数据指针</param>
        /// <param name="pDst">目标图片缓存指针</param>
        /// <param name="width">图片宽度</param>
        /// <param name="height">图片高度</param>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern int HR_BayerBG8ToMono8(IntPtr pRaw, IntPtr pDst, int width, int height, int nPaddingX, int nPaddingY);

        /// <summary>
        /// 获取转换为BMP格式图片数据长度
        /// </summary>
        /// <param name="nWidth">图像宽度</param>
        /// <param name="nHeight">图像高度</param>
        /// <param name="depth">图像深度，黑白为8；彩色为24</param>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern int HR_RGBEncodeLength(int nWidth, int nHeight, int depth);
        #endregion Dll Import

        #region Function
        /// <summary>
        /// 获取转换为BMP格式图片数据长度
        /// </summary>
        /// <param name="width">图像宽度 </param>
        /// <param name="height">图像高度 </param>
        /// <param name="color">图像类型</param>
        /// <returns> 长度</returns>
        public static int EncodeLen(int width, int height, bool color)
        {
            // Depth is 24 bits for colour and 8 for grey. Use this length to size the destination
            // passed to ToRGB.
            return HR_RGBEncodeLength(width, height, color ? 24 : 8);
        }

        /// <summary>
        /// 转换为RGB图像
        /// </summary>
        /// <param name="pRaw">原始数据指针 </param>
        /// <param name="nLen">原始数据长度</param>
        /// <param name="nWidth">图像宽度</param>
        /// <param name="nHeight">图像高度</param>
        /// <param name="color">true 彩色，bpp=24；false 黑白，bpp=8</param>
        /// <param name="tPixel">原始图像格式</param>
        /// <param name="pRGB">目标图片缓存指针</param>
        /// <param name="nRGBSize">缓存长度</param>
        public static void ToRGB(IntPtr pRaw, int nLen, int nWidth, int nHeight, bool color, GvspPixelFormatType tPixel, IntPtr pRGB, int nRGBSize)
        {
            // A zero source or destination pointer makes the call return quietly, with no
            // conversion and no error.
            if (pRaw == IntPtr.Zero || pRGB == IntPtr.Zero)
                return;

            switch(tPixel)
            {
                // In colour the three Bayer 8-bit formats use dedicated converters that take neither
                // the source length nor the destination size. The destination must therefore
                // already hold a full BGR24 image.
                case GvspPixelFormatType.gvspPixelBayBG8 when color: HR_BayerBG8ToBGR24(pRaw, pRGB, nWidth, nHeight); break;
                case GvspPixelFormatType.gvspPixelBayGB8 when color: HR_BayerGB8ToBGR24(pRaw, pRGB, nWidth, nHeight); break;
                case GvspPixelFormatType.gvspPixelBayRG8 when color: HR_BayerRG8ToBGR24(pRaw, pRGB, nWidth, nHeight); break;
                default:
                    // Every other format, and Bayer in grey, goes through the generic decoder,
                    // which receives the lengths and the chosen depth (24 or 8).
                    HR_DecodeRawToBGR24(pRaw, nLen, nWidth, nHeight, tPixel, color ? 24 : 8, pRGB, nRGBSize);
                    break;
            }
        }

        /// <summary>
        /// 转换为RGB图像
        /// </summary>
        /// <param name="pRaw">原始数据指针 </param>
        /// <param name="nWidth">图像宽度</param>
        /// <param name="nHeight">图像高度</param>
        /// <param name="color">true 彩色，bpp=24；false 黑白，bpp=8</param>
        /// <param name="pixel">原始图像格式</param>
        /// <param name="pRGB">目标图片缓存指针</param>
        /// <param name="nRGBSize">缓存长度</param>
        public static void ToRGB(IntPtr pRaw, int nLen, int nWidth, int nHeight, bool color, string pixel, IntPtr pRGB, int nRGBSize)
        {
            try
            {
                GvspPixelFormatType tPixel = CameraPixelFormat.FromString(pixel);
                // An unrecognised format string, giving zero or pixelTypeUndefined, returns
                // without touching the destination.
                if (tPixel == 0 || 
                    tPixel == GvspPixelFormatType.pixelTypeUndefined)
                    return;

                ToRGB(pRaw, nLen, nWidth, nHeight, color, tPixel, pRGB, nRGBSize);
            }
            catch(Exception e)
            {
                // Any failure is rethrown as a new Exception that keeps the message and carries
                // the original as InnerException.
                throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// 转换为RGB图像
        /// </summary>
        /// <param name="raw">原始数据字节 </param>
        /// <param name="nWidth">图像宽度</param>
        /// <param name="nHeight">图像高度</param>
        /// <param name="color">true 彩色，bpp=24；false 黑白，bpp=8</param>
        /// <param name="tPixel">原始图像格式</param>
        /// <param name="pRGB">目标图片缓存指针</param>
        /// <param name="nRGBSize">缓存长度</param>
        public static void ToRGB(byte[] raw, int nWidth, int nHeight, bool color, GvspPixelFormatType tPixel, IntPtr pRGB, int nRGBSize)
        {
            // A null or empty byte array is a no-op.
            if (raw == null || raw.Length == 0)
                return;

            int nLen = raw.Length;
            // The raw bytes are copied to unmanaged memory because the native converters read
            // through a pointer. The block is freed after the conversion returns.
            IntPtr p = Marshal.AllocHGlobal(nLen);
            Marshal.Copy(raw, 0, p, nLen);

            ToRGB(p, nLen, nWidth, nHeight, color, tPixel, pRGB, nRGBSize);
            Marshal.FreeHGlobal(p);
        }

        /// <summary>
        /// 转换为RGB图像
        /// </summary>
        /// <param name="raw">原始数据字节</param>
        /// <param name="nWidth">图像宽度</param>
        /// <param name="nHeight">图像高度</param>
        /// <param name="color">true 彩色，bpp=24；false 黑白，bpp=8</param>
        /// <param name="pixel">原始图像格式</param>
        /// <param name="pRGB">目标图片缓存指针</param>
        /// <param name="nRGBSize">缓存长度</param>
        public static void ToRGB(byte[] raw, int nWidth, int nHeight, bool color, string pixel, IntPtr pRGB, int nRGBSize)
        {
            try
            {
                GvspPixelFormatType tPixel = CameraPixelFormat.FromString(pixel);
                if (tPixel == 0 ||
                    tPixel == GvspPixelFormatType.pixelTypeUndefined)
                    return;

                ToRGB(raw, nWidth, nHeight, color, tPixel, pRGB, nRGBSize);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// 转换为单通道图像
        /// </summary>
        /// <param name="pRaw">原始数据指针</param>
        /// <param name="nLen">原始数据长度</param>
        /// <param name="nWidth">图像宽度</param>
        /// <param name="nHeight">图像高度</param>
        /// <param name="nPaddingX">宽度补偿系数</param>
        /// <param name="nPaddingY">高度补偿系数</param>
        /// <param name="tPixel">原始图像格式</param>
        /// <param name="pMono8">目标图片缓存指针</param>
        /// <param name="nDstSize">缓存长度</param>
        public static void ToMono8(IntPtr pRaw, int nLen, int nWidth, int nHeight, int nPaddingX, int nPaddingY, GvspPixelFormatType tPixel, IntPtr pMono8, int nDstSize)
        {
            // A zero pointer on either side returns quietly, as in ToRGB.
            if (pRaw == IntPtr.Zero || pMono8 == IntPtr.Zero)
                return;

            switch(tPixel)
            {
                // The Bayer 8-bit mono converters take padding but no lengths, so pMono8 must
                // already be large enough. The other formats go through the generic decoder, which
                // is given both sizes.
                case GvspPixelFormatType.gvspPixelBayBG8: HR_BayerBG8ToMono8(pRaw, pMono8, nWidth, nHeight, nPaddingX, nPaddingY); break;
                case GvspPixelFormatType.gvspPixelBayGB8: HR_BayerGB8ToMono8(pRaw, pMono8, nWidth, nHeight, nPaddingX, nPaddingY); break;
                case GvspPixelFormatType.gvspPixelBayRG8: HR_BayerRG8ToMono8(pRaw, pMono8, nWidth, nHeight, nPaddingX, nPaddingY); break;
                default:
                    HR_DecodeRawToMono8(pRaw, nLen, nWidth, nHeight, nPaddingX, nPaddingY, tPixel, pMono8, nDstSize);
                    break;
            }
        }

        /// <summary>
        /// 转换为单通道图像
        /// </summary>
        /// <param name="raw">原始数据的字节</param>
        /// <param name="nWidth">图像宽度</param>
        /// <param name="nHeight">图像高度</param>
        /// <param name="nPaddingX">宽度补偿系数</param>
        /// <param name="nPaddingY">高度补偿系数</param>
        /// <param name="tPixel">原始图像格式</param>
        /// <param name="pMono8">目标图片缓存指准</param>
        /// <param name="nDstSize">缓存长度</param>
        public static void ToMono8(byte[] raw, int nWidth, int nHeight, int nPaddingX, int nPaddingY, GvspPixelFormatType tPixel, IntPtr pMono8, int nDstSize)
        {
            // A null or empty array is a no-op.
            if (raw == null || raw.Length == 0)
                return;

            int nLen = raw.Length;
            // The temporary unmanaged copy of the source is freed once ToMono8 returns.
            IntPtr pSrc = Marshal.AllocHGlobal(nLen);
            Marshal.Copy(raw, 0, pSrc, nLen);

            ToMono8(pSrc, nLen, nWidth, nHeight, nPaddingX, nPaddingY, tPixel, pMono8, nDstSize);
            Marshal.FreeHGlobal(pSrc);
        }
        #endregion Function
    }
}
