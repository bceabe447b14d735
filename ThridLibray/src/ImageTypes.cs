using System;

namespace ThridLibray
{
    /// <summary>
    /// Types of the native image converter and renderer, which nothing public calls; they only
    /// let those paths compile.
    /// </summary>
    enum IMGCNV_EPixelFormat
    {
        IMGCNV_PIX_FMT_YUV420P
    }

    enum IMGCNV_ERR
    {
        GCNV_SUCCESS
    }

    enum ImageType
    {
        IT_BMP_8_GAY,
        IT_BMP_32
    }

    class YUVData
    {
        public YUVData(IntPtr data, int size, int width, int height, IMGCNV_EPixelFormat format)
        {
        }
    }

    public enum VideoRenderMode
    {
        VR_MODE_D3D
    }

    enum VideoRenderErr
    {
        VR_SUCCESS
    }

    struct VideoRenderOpenParam
    {
        public VideoRenderOpenParam(IntPtr hWnd, VideoRenderMode mode, int width, int height)
        {
        }
    }

    struct VideoRenderParams
    {
        public void put(IntPtr pData, int width, int height)
        {
        }
    }
}
