using System;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    public class RotateFactory
    {
        #region Dll Import
        /// <summary>
        /// 计算Raw数据旋转后的大小
        /// </summary>
        /// <param name="nWidth">旋转前宽度</param>
        /// <param name="nHeight">旋转前高度</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="newWidth">旋转后宽度</param>
        /// <param name="newHeight">旋转后高度</param>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern void HR_RotateRawToRawLen(int nWidth, int nHeight, float angle, ref int newWidth, ref int newHeight);
        /// <summary>
        /// 旋转原始数据图片
        /// </summary>
        /// <param name="pRaw">原始数据图片指针</param>
        /// <param name="nWidth">宽度</param>
        /// <param name="nHeight">高度</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="pImage">旋转后的图片</param>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern void HR_RotationRawToRaw(IntPtr pRaw, int nWidth, int nHeight, float angle, IntPtr pImage);

        /// <summary>
        /// 获取旋转后RawDIB图片所需缓冲区大小（顺时针）
        /// </summary>
        /// <param name="nWidth">图像宽度</param>
        /// <param name="nHeight">图像高度</param>
        /// <param name="depth">图像深度</param>
        /// <param name="angle">图像角度</param>
        /// <returns>缓冲区长度</returns>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern int HR_RotateRawToDIBLen(int nWidth, int nHeight, int depth, float angle);

        /// <summary>
        /// 旋转原始数据图片（顺时针）
        /// </summary>
        /// <param name="pRaw">原始数据图片缓存指针</param>
        /// <param name="nWidth">宽度</param>
        /// <param name="nHeight">高度</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="depth">图像类型，黑白深度为8；彩色深度为24</param>
        /// <param name="pDIB">目标图片缓存指准，必须调用HR_RotateRawToDIBLen函数，自己计算目标图片长度，并开辟内存空间</param>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern void HR_RotateRawToDIB(IntPtr pRaw, int nWidth, int nHeight, int depth, float angle, IntPtr pDIB);

        /// <summary>
        /// 计算图像旋转后长度
        /// </summary>
        /// <param name="pDIB">原始图像指针</param>
        /// <param name="nDIB">原始图像长度</param>
        /// <param name="angle">旋转角度</param>
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern int HR_RotateDIBToDIBLen(IntPtr pDIB, int nDIB, float angle);

        //------------ 函数定义 -------------//
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern void HR_RotateDIBToDIB(IntPtr pSrcDIB, int nSrcDIB, float angle, IntPtr pDstDIB);
        #endregion DllInport

        #region Function
        /// <summary>
        /// 获取转换后的Raw数据长度
        /// </summary>
        /// <param name="width"> 旋转前原始图宽度</param>
        /// <param name="height">旋转前原始图高度</param>
        /// <param name="angle">旋转角度</param>
        /// <returns>长度</returns>
        public static int RawToRawLen(int width, int height, float angle)
        {
            // Both outputs start at zero, so if the native call leaves them unset the result is 0.
            int nWidth = 0;
            int nHeight = 0;
            HR_RotateRawToRawLen(width, height, angle, ref nWidth, ref nHeight);
            // The result is the product of the rotated sides. For example, if the native call
            // reports 480 and 640, the result is 307200.
            return nWidth * nHeight;
        }

        /// <summary>
        /// 获取转换后的Raw数据的宽高
        /// </summary>
        /// <param name="width"> 旋转前原始图宽度</param>
        /// <param name="height">旋转前原始图高度</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="newWidt">旋转后的宽度</param>
        /// <param name="newHeight">旋转后的高度</param>
        public static void RawToRawLen(int width, int height, float angle, ref int newWidt, ref int newHeight)
        {
            // This returns the rotated sides themselves rather than their product, through the ref
            // parameters.
            HR_RotateRawToRawLen(width, height, angle, ref newWidt, ref newHeight);
        }

        /// <summary>
        /// 旋转原始图片
        /// </summary>
        /// <param name="pRaw">原始图片的数据指针</param>
        /// <param name="width">原始图片的宽度</param>
        /// <param name="height">原始图片的高度</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="pDst">目标图片的存储指针</param>
        public static void RawToRaw(IntPtr pRaw, int width, int height, float angle, IntPtr pDst)
        {
            // pDst must already hold the rotated image. Size it from RawToRawLen for the same
            // width, height and angle.
            HR_RotationRawToRaw(pRaw, width, height, angle, pDst);
        }

        /// <summary>
        /// 旋转原始图片
        /// </summary>
        /// <param name="raw">原始图片的数据字节</param>
        /// <param name="width">原始图片的宽度</param>
        /// <param name="height">原始图片的高度</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="pDst">目标图片的存储指针</param>
        public static void RawToRaw(byte[] raw, int width, int height, float angle, IntPtr pDst)
        {
            try
            {
                // The managed bytes are copied to unmanaged memory for the length of the native
                // call only.
                IntPtr p = Marshal.AllocHGlobal(raw.Length);
                if (p != IntPtr.Zero)
                {
                    Marshal.Copy(raw, 0, p, raw.Length);
                    RawToRaw(p, width, height, angle, pDst);
                    Marshal.FreeHGlobal(p);
                }
            }
            catch (Exception e)
            {
                // Errors are shown through Catcher and not rethrown, so the caller gets no
                // exception and the destination may stay unfilled.
                Catcher.Show(e);
            }
        }

        /// <summary>
        /// 计算旋转后的DIB数据长度
        /// </summary>
        /// <param name="width"> 原始图片宽度</param>
        /// <param name="height">原始图片高度</param>
        /// <param name="color">true 彩色，深度24；false 黑白，深度8</param>
        /// <param name="angle">旋转角度</param>
        /// <returns>DIB格式图片数据长度</returns>
        public static int RawToDIBLen(int width, int height, bool color, float angle)
        {
            // The length depends on the depth (24 for colour, 8 for grey) and on the angle. Pass
            // the same color and angle to RawToDIB.
            return HR_RotateRawToDIBLen(width, height, color ? 24 : 8, angle);
        }

        /// <summary>
        /// 将Raw数据转旋转后，转换为DIB数据并输出到内存中
        /// </summary>
        /// <param name="pRaw"> 原始图片的数据指针</param>
        /// <param name="width">原始图片的宽度</param>
        /// <param name="height">原始图片的高度</param>
        /// <param name="color">true 彩色，深度24；false 黑白，深度8</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="pDIB">目标图片的存储指针</param>
        public static void RawToDIB(IntPtr pRaw, int width, int height, bool color, float angle, IntPtr pDIB)
        {
            // pDIB must be allocated from RawToDIBLen with the same width, height, color and
            // angle.
            HR_RotateRawToDIB(pRaw, width, height, color ? 24 : 8, angle, pDIB);
        }

        /// <summary>
        /// 将Raw数据转旋转后，转换为DIB数据并输出到内存中
        /// </summary>
        /// <param name="raw"> 原始图片的数据</param>
        /// <param name="width">原始图片的宽度</param>
        /// <param name="height">原始图片的高度</param>
        /// <param name="color">true 彩色，深度24；false 黑白，深度8</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="pDIB">目标图片的存储指针</param>
        public static void RawToDIB(byte[] raw, int width, int height, bool color, float angle, IntPtr pDIB)
        {
            try
            {
                // A null raw array throws inside the try, so it is reported through Catcher rather
                // than thrown to the caller.
                IntPtr p = Marshal.AllocHGlobal(raw.Length);
                if (p != IntPtr.Zero)
                {
                    Marshal.Copy(raw, 0, p, raw.Length);
                    RawToDIB(p, width, height, color, angle, pDIB);
                    Marshal.FreeHGlobal(p);
                }
            }
            catch (Exception e)
            {
                Catcher.Show(e);
            }
        }

        /// <summary>
        /// 计算DIB图像旋转后的长度
        /// </summary>
        /// <param name="pDIB">DIB格式原始图像指针</param>
        /// <param name="nDIB">原始图片长度</param>
        /// <param name="angle">旋转角度</param>
        /// <returns>DIB格式图片数据长度</returns>
        public static int DIBToDIBLen(IntPtr pDIB, int nDIB, float angle)
        {
            // The result is worked out from the source DIB itself, so the source pointer and
            // length must be valid.
            return HR_RotateDIBToDIBLen(pDIB, nDIB, angle);
        }

        /// <summary>
        /// 将DIB数据转旋转后，转换为DIB数据并输出到内存中
        /// </summary>
        /// <param name="pSrcDIB">DIB格式原始图像指针</param>
        /// <param name="nSrcDIB">原始图片长度</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="pDstDIB">目标图片的存储指针</param>
        public static void DIBToDIB(IntPtr pSrcDIB, int nSrcDIB, float angle, IntPtr pDstDIB)
        {
            // pDstDIB must be sized from DIBToDIBLen for the same source and angle.
            HR_RotateDIBToDIB(pSrcDIB, nSrcDIB, angle, pDstDIB);
        }

        /// <summary>
        /// 将DIB数据转旋转后，转换为DIB数据并输出到内存中
        /// </summary>
        /// <param name="src">原始图片的数据</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="pDstDIB">目标图片的存储指针</param>
        public static void DIBToDIB(byte[] src, float angle, IntPtr pDstDIB)
        {
            try
            {
                IntPtr p = Marshal.AllocHGlobal(src.Length);
                if (p != IntPtr.Zero)
                {
                    Marshal.Copy(src, 0, p, src.Length);
                    // The whole array length is passed as the source DIB length, so src must
                    // contain exactly one DIB.
                    DIBToDIB(p, src.Length, angle, pDstDIB);
                    Marshal.FreeHGlobal(p);
                }
            }
            catch (Exception e)
            {
                // As with the other byte overloads, failures are only reported through Catcher.
                Catcher.Show(e);
            }
        }
        #endregion Function
    }
}
