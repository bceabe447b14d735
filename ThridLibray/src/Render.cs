/*
 * Wraps a native video renderer that draws image buffers into a window. Open copies an
 * open-parameter structure into unmanaged memory, passes it to VR_Open and keeps the returned
 * handle; Show does the same with per-frame parameters for VR_Render on that handle; Close hands
 * the handle to VR_Close. The m_isOpen flag blocks a second Open and gates Show and Dispose, so
 * the expected order is Open, Show any number of times, then Close or Dispose. Exceptions inside
 * Open, Close and the pointer Show go to Catcher.Show and come back as false.
 */
using System;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    /// <summary>
    /// 渲染类，用来渲染图片至窗口显示
    /// 渲染之前必须首先打开渲染器，然后再渲染，渲染完毕后再关闭渲染器
    /// </summary>
    class Render : IRender, IDisposable
    {
        /// <summary>
        /// 渲染器回调函数
        /// </summary>
        /// <param name="hWindow">渲染窗口句柄</param>
        /// <param name="hDrawHandle">渲染句柄</param>
        /// <param name="pUserData">回调参数</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public delegate void fnDrawCallback(IntPtr hWindow, IntPtr hDrawHandle, IntPtr pUserData);

        /// <summary>
        /// Native renderer handle written by VR_Open; it is reset to zero only after VR_Close
        /// reports success.
        /// </summary>
        private IntPtr m_handle = IntPtr.Zero;
        private bool m_isOpen = false;

        /// <summary>
        /// 获取是否已打开标识，true:已打开 false：未打开
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return m_isOpen;
            }
        }

        /// <summary>
        /// 打开渲染设备
        /// </summary>
        /// <param name="ctrlHandler">窗口句柄</param>
        /// <param name="width">窗口宽度</param>
        /// <param name="height">窗口高度</param>
        /// <param name="mode">渲染类型，默认使用D3D渲染，如果显示卡支持D2D渲染，可以选择D2D渲染</param>
        public bool Open(IntPtr ctrlHandler, int width, int height,  VideoRenderMode mode = VideoRenderMode.VR_MODE_D3D)
        {
            bool bResult = false;
            try
            {
                // Opening an already open renderer returns false and keeps the existing handle, so
                // switching window or size needs Close first.
                if (m_isOpen)
                    return bResult;
                
                VideoRenderOpenParam param = new VideoRenderOpenParam(ctrlHandler, mode, width, height);
                IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(param));
                Marshal.StructureToPtr(param, pParam, true);

                // The unmanaged copy of the open parameters is freed as soon as VR_Open returns,
                // whether it succeeded or not.
                bResult = VR_Open(pParam, out m_handle) == VideoRenderErr.VR_SUCCESS;
                Marshal.FreeHGlobal(pParam);

                // The flag follows the native result, so a failed open leaves the object closed
                // and later Show calls return false.
                m_isOpen = bResult;
                return bResult;
            }
            catch (Exception e)
            {
                Catcher.Show(e);
                return bResult;
            }
        }

        /// <summary>
        /// 关闭渲染器
        /// </summary>
        public bool Close()
        {
            bool bResult = false;
            try
            {
                // VR_Close is called even if Open never succeeded. On failure the handle and flag
                // are left as they were, so IsOpen stays true and a later Close or Dispose passes
                // the same handle to VR_Close again.
                bResult = VR_Close(m_handle) == VideoRenderErr.VR_SUCCESS;
                if (!bResult)
                    return bResult;

                m_isOpen = false;
                m_handle = IntPtr.Zero;
                return bResult;
            }
            catch (Exception e)
            {
                Catcher.Show(e);
                return bResult;
            }
        }

        /// <summary>
        /// 渲染指定内存指向的图片数据
        /// </summary>
        /// <param name="pData"> 图片数据 </param>
        /// <param name="width"> 图片宽度 </param>
        /// <param name="height"> 图片高度 </param>
        public bool Show(IntPtr pData, int width, int height)
        {
            // Nothing is sent to the native renderer before a successful Open.
            if (!m_isOpen)
                return false;

            bool bResult = false;
            try
            {
                VideoRenderParams param = new VideoRenderParams();
                param.put(pData, width, height);

                // The frame parameters live in unmanaged memory only for the VR_Render call and
                // are freed right after it.
                IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(param));
                Marshal.StructureToPtr(param, pParam, true);

                bResult = VR_Render(m_handle, pParam) == VideoRenderErr.VR_SUCCESS;
                Marshal.FreeHGlobal(pParam);

                return bResult;
            }
            catch (Exception e)
            {
                Catcher.Show(e);
                return bResult;
            }
        }

        /// <summary>
        /// 渲染图片数据
        /// </summary>
        /// <param name="pData"> 图片数据 </param>
        /// <param name="width"> 图片宽度 </param>
        /// <param name="height"> 图片高度 </param>
        public bool Show(byte[] pData, int width, int height)
        {
            bool bResult = false;
            // The pixel bytes are copied to unmanaged memory because the pointer overload needs an
            // IntPtr. There is no try block here, so a null array throws to the caller, and the
            // copy is freed once Show returns.
            IntPtr p = Marshal.AllocHGlobal(pData.Length);
            Marshal.Copy(pData, 0, p, pData.Length);
            bResult = Show(p, width, height);

            Marshal.FreeHGlobal(p);

            return bResult;
        }

        /// <summary>
        /// 释放对象，关闭渲染器
        /// </summary>
        public void Dispose()
        {
            // Disposing a renderer that was never opened or is already closed makes no native
            // call.
            if(IsOpen)
                Close();
        }

        #region Dll Import
        [DllImport("VideoRender.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern VideoRenderErr VR_Open(IntPtr pParam, out IntPtr pHandle);
        [DllImport("VideoRender.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern VideoRenderErr VR_Render(IntPtr handle, IntPtr param);
        [DllImport("VideoRender.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern VideoRenderErr VR_Close(IntPtr handle);

        [DllImport("VideoRender.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern VideoRenderErr VR_SetDrawCallback(IntPtr handle, fnDrawCallback callback, IntPtr pUserData);
        [DllImport("VideoRender.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern VideoRenderErr VR_CreateFont(IntPtr pFontInfo, out IntPtr hFont);
        [DllImport("VideoRender.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern VideoRenderErr VR_DestroyFont(IntPtr hFont);
        [DllImport("VideoRender.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern VideoRenderErr VR_DrawText(IntPtr hFont, IntPtr hWindow, IntPtr hDrawHandle, IntPtr lpText, Int32 nTextLen, IntPtr color, IntPtr pointStart);
        #endregion Dll Import
    }
}
