/*
 * Holds one grabbed image and its metadata, backed either by an unmanaged pointer with a length or
 * by a managed byte array, depending on which constructor ran. Image turns the pointer-backed
 * bytes into a managed array on first read and caches it, so later reads return the same array.
 * ToBitmap and both Show overloads try the pointer first and fall back to the array, handing the
 * work to BmpFactory or ImageBox. Clone and ToYUV420 read through Image, so they work with either
 * backing.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using Dahua.LConv;

namespace ThridLibray
{
    internal class GrabbedRawData : IGrabbedRawData
    {
        /// <summary>
        /// IntPtr.Zero for array-backed and default instances.
        /// </summary>
        private IntPtr pData;
        private int nLen;
        /// <summary>
        /// Null for pointer-backed instances until Image is first read.
        /// </summary>
        private byte[] pBuffer;
        private int nWidth;
        private int nHeight;
        private long nBlockID;
        private GvspPixelFormatType tPixel;
        private long nTimeStamp;
        private UInt32 nImagePaddingX;
        private UInt32 nImagePaddingY;
        private ChunkData m_oChunkData;

        /// <summary>
        /// On first read this copies nLen bytes from pData into a new array and caches it in
        /// pBuffer; the same array object is returned on every later read.
        /// </summary>
        public virtual byte[] Image
        {
            get
            {
                if (pBuffer == null)
                {
                    pBuffer = new byte[nLen];
                    Marshal.Copy(this.pData, pBuffer, 0, nLen);
                }
                return pBuffer;
            }
        }
        public virtual IntPtr Raw { get { return this.pData; } }
        public virtual int ImageSize { get { return this.nLen; } }
        public virtual int Width { get { return this.nWidth; } }
        public virtual int Height { get { return this.nHeight; } }
        public virtual long BlockID { get { return this.nBlockID; } }
        public virtual long TimeStamp { get { return this.nTimeStamp; } }
        public virtual UInt32 ImagePaddingX { get { return this.nImagePaddingX; } }
        public virtual UInt32 ImagePaddingY { get { return this.nImagePaddingY; } }
        public virtual GvspPixelFormatType PixelFmt { get { return this.tPixel; } }
        public virtual IChunkData ChunkData { get { return this.m_oChunkData; } }



        /// <summary>
        /// Zero pointer, zero length, undefined pixel type and null chunk data, so ToBitmap returns
        /// null, Show draws nothing and ChunkData is null.
        /// </summary>
        internal GrabbedRawData()
            : this(IntPtr.Zero, 0, 0, 0, GvspPixelFormatType.pixelTypeUndefined, 0, 0, 0, 0, null)
        { }
        /// <param name="data">raw data pointer</param>
        /// <param name="len">data length</param>
        /// <param name="width">image width</param>
        /// <param name="height">image height</param>
        /// <param name="pt">pixel type</param>
        /// <param name="blockID">image block id</param>
        /// <param name="imagePaddingX">image padding X</param>
        /// <param name="imagePaddingY">image padding y</param>
        internal GrabbedRawData(IntPtr data, int len, int width, int height, GvspPixelFormatType pt, long blockID, long timeStamp, UInt32 imagePaddingX, UInt32 imagePaddingY, ChunkData chunkData)
        {
            // The pointer is stored as given and not copied; pBuffer stays null until Image is
            // read.
            pData = data;
            nLen = len;
            pBuffer = null;
            nWidth = width;
            nHeight = height;
            nBlockID = blockID;
            nTimeStamp = timeStamp;
            nImagePaddingX = imagePaddingX;
            nImagePaddingY = imagePaddingY;
            tPixel = pt;
            m_oChunkData = chunkData;
        }
        /// <summary>
        /// nLen comes from data.Length, so a null array throws NullReferenceException; the array is
        /// kept by reference, not copied.
        /// </summary>
        internal GrabbedRawData(byte[] data, int width, int height, GvspPixelFormatType pt, long blockID, long timeStamp, UInt32 imagePaddingX, UInt32 imagePaddingY, ChunkData chunkData)
        {
            pData = IntPtr.Zero;
            pBuffer = data;
            nLen = data.Length;
            nWidth = width;
            nHeight = height;
            nBlockID = blockID;
            nTimeStamp = timeStamp;
            nImagePaddingX = imagePaddingX;
            nImagePaddingY = imagePaddingY;
            tPixel = pt;
            m_oChunkData = chunkData;
        }

        #region show
        /// <summary>
        /// Returns null when neither a pointer nor an array is set.
        /// </summary>
        public virtual Bitmap ToBitmap(bool color)
        {
            Bitmap oMap = null;
            if (pData != IntPtr.Zero)
            {
                oMap = BmpFactory.ToBitmap(pData, nLen, nWidth, nHeight, tPixel, color);
            }
            else if (pBuffer != null)
            {
                oMap = BmpFactory.ToBitmap(pBuffer, nWidth, nHeight, tPixel, color);
            }

            return oMap;
        }
        /// <summary>
        /// The pointer path passes Raw straight to the renderer; the array path has ImageBox copy
        /// the bytes into a temporary unmanaged buffer first.
        /// </summary>
        public virtual void Show(IntPtr pWnd)
        {
            if (pData != IntPtr.Zero)
            {
                ImageBox.RenderPixel(pWnd, Raw, ImageSize, PixelFmt, Width, Height);
            }
            else if (pBuffer != null)
            {
                ImageBox.RenderPixel(pWnd, Image, PixelFmt, Width, Height);
            }
        }
        /// <summary>
        /// Any format other than Mono8 makes ImageBox throw NotSupportedException, and this method
        /// does not catch it, so it reaches the caller.
        /// </summary>
        public virtual void Show(IntPtr pWnd, float angle)
        {
            if (pData != IntPtr.Zero)
            {
                ImageBox.RenderRotatePixel(pWnd, Raw, ImageSize, PixelFmt, Width, Height, angle);
            }
            else if (pBuffer != null)
            {
                ImageBox.RenderRotatePixel(pWnd, Image, PixelFmt, Width, Height, angle);
            }
        }
        #endregion

        /// <summary>
        /// Returns null if the conversion reports failure or throws; exceptions are passed to
        /// Catcher.Show and not rethrown.
        /// </summary>
        internal YUVData ToYUV420()
        {
            YUVData yuv = null;
            try
            {
                StreamConvert oConvert = new StreamConvert();
                IntPtr yuv420p = IntPtr.Zero;
                int yuv420pSize = 0;
                // Passes Image, which holds the pixels whichever way this instance is backed.
                if (!oConvert.ConvertToYUV420(Image, nWidth, nHeight, tPixel, out yuv420p, out yuv420pSize))
                {
                    return yuv;
                }

                yuv = new YUVData(yuv420p, yuv420pSize, nWidth, nHeight, IMGCNV_EPixelFormat.IMGCNV_PIX_FMT_YUV420P);

                // The native output is released with Marshal.FreeHGlobal as soon as YUVData has
                // been built from it.
                Marshal.FreeHGlobal(yuv420p);

                return yuv;
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
                return yuv;
            }
        }

        /// <summary>
        /// make a copy of the raw image backed by a managed buffer
        /// </summary>
        /// <returns></returns>
        public virtual IGrabbedRawData Clone()
        {
            // The new instance holds the same array object that Image returns, plus the same
            // ChunkData reference.
            return new GrabbedRawData(Image, nWidth, nHeight, tPixel, nBlockID, nTimeStamp, nImagePaddingX, nImagePaddingY, m_oChunkData);
        }
    }
}
