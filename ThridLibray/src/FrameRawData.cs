/*
 * Wraps a native CLC_Frame and exposes its image and metadata as read-only properties, most of
 * them guarded by Valid so that an absent or invalid frame yields null, IntPtr.Zero or zero
 * without a native call. GrabResult takes a snapshot: it copies the pixel bytes into a managed
 * array, collects the chunk data index by index, and builds a GrabbedRawData backed by that array.
 * RawData instead hands out the native image pointer itself. Dispose passes disposal on to the
 * wrapped frame.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Dahua.LConv;

namespace ThridLibray
{
    internal class FrameRawData : IFrameRawData
    {
        /// <summary>
        /// Set only by the constructor; null makes Valid false.
        /// </summary>
        private CLC_Frame m_frame = null;
        /// <summary>
        /// Each read allocates a new array and copies the whole image again, so repeated reads cost
        /// one full copy each.
        /// </summary>
        public virtual unsafe IGrabbedRawData GrabResult
        {
            get
            {
                if (!Valid)
                {
                    return null;
                }

                //copy image
                int nLen = (int)m_frame.getImageSize();
                // The array is sized from getImageSize, and Marshal.Copy reads exactly that many
                // bytes from the native image pointer.
                byte[] pBuffer = new byte[nLen];
                Marshal.Copy(m_frame.getImage(), pBuffer, 0, nLen);

                //chunk data
                ChunkData oChunkData = new ChunkData();
                // A count of zero skips the loop and leaves oChunkData empty.
                UInt32 nChunkDataCount = m_frame.getChunkCount();
                {
                    UInt32 nChunkID = 0;
                    for (UInt32 i = 0; i < nChunkDataCount; i++)
                    {
                        List<string> paramNames = new List<string>();
                        // nChunkID is written by the native call through its address, and its
                        // value for index i is stored together with that index's strings.
                        m_frame.getChunkDataByIndex(i, &nChunkID, ref paramNames);
                        oChunkData.SetChunkData(i, nChunkID, paramNames);
                    }
                }
                // The byte[] constructor is used, so the result has a zero Raw pointer and its
                // Image returns pBuffer. Convert.ToInt32 and Convert.ToInt64 throw
                // OverflowException instead of wrapping when a native value is out of range.
                return new GrabbedRawData
                    (pBuffer,
                    Convert.ToInt32(m_frame.getImageWidth()),
                    Convert.ToInt32(m_frame.getImageHeight()),
                    m_frame.getImagePixelFormat(),
                    Convert.ToInt64(m_frame.getBlockId()),
                    Convert.ToInt64(m_frame.getImageTimeStamp()),
                    m_frame.getImagePaddingX(),
                    m_frame.getImagePaddingY(),
                    oChunkData
                    );
            }
        }
        /// <summary>
        /// Returns the native image pointer directly, with no copy.
        /// </summary>
        public virtual IntPtr RawData
        {
            get
            {
                if (!Valid)
                {
                    return IntPtr.Zero;
                }
                return m_frame.getImage();
            }
        }
        /// <summary>
        /// The plain int cast is unchecked in the default context, unlike the Convert calls in
        /// GrabResult.
        /// </summary>
        public virtual int RawSize
        {
            get
            {
                if (!Valid)
                {
                    return 0;
                }
                return (int)m_frame.getImageSize();
            }
        }
        public virtual int Width
        {
            get
            {
                if (!Valid)
                {
                    return 0;
                }
                return (int)m_frame.getImageWidth();
            }
        }
        public virtual int Height
        {
            get
            {
                if (!Valid)
                {
                    return 0;
                }
                return (int)m_frame.getImageHeight();
            }
        }
        /// <summary>
        /// The null check comes first so that valid() is never called on a missing frame.
        /// </summary>
        public virtual bool Valid
        {
            get
            {
                if (m_frame == null)
                {
                    return false;
                }
                return m_frame.valid();
            }
        }
        public virtual long BlockID
        {
            get
            {
                if (!Valid)
                {
                    return 0;
                }
                return Convert.ToInt64(m_frame.getBlockId());
            }
        }
        public virtual long TimeStamp
        {
            get
            {
                if (!Valid)
                {
                    return 0;
                }
                return Convert.ToInt64(m_frame.getImageTimeStamp());
            }
        }
        public virtual UInt32 ImagePaddingX
        {
            get
            {
                if (!Valid)
                {
                    return 0;
                }
                return m_frame.getImagePaddingX();
            }
        }
        public virtual UInt32 ImagePaddingY
        {
            get
            {
                if (!Valid)
                {
                    return 0;
                }
                return m_frame.getImagePaddingY();
            }
        }
        public virtual GvspPixelFormatType PixelFmt
        {
            get
            {
                return m_frame.getImagePixelFormat();
            }
        }

        #region dispose
        /// <summary>
        /// The frame passed in is disposed by this wrapper's Dispose.
        /// </summary>
        internal FrameRawData(CLC_Frame frame)
        {
            m_frame = frame;
        }
        /// <summary>
        /// With a null frame there is nothing to release, and the method does nothing.
        /// </summary>
        public virtual void Dispose()
        {
            if (m_frame != null)
            {
                m_frame.Dispose();
            }
        }
        #endregion
    }
}
