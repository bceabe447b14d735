/*
 * Holds one snapshot of stream counters and rates as plain settable properties.
 * Stream.getStatisticsInfo fills a single instance in place from whichever native struct matches
 * the camera type, copying received images, bandwidth, frame rate, lost blocks and image errors.
 * It returns that same instance each time, so a caller holding on to it sees later calls overwrite
 * it.
 */
using System;
using Dahua.LConv;

namespace ThridLibray
{
    /// <summary>
    /// 流通道统计信息
    /// </summary>
    class StreamStatisticsInfo : IStreamStatisticsInfo
    {
        // 使用错误的图像数量
        private UInt32 m_nImageError;

        // 被丢弃的block块数量  缓存中丢失的图块数量
        private UInt32 m_nLostPacketBlock;

        // 由于超时或缓存太小没有抓到的帧
        private UInt32 m_nOverrideBlock;

        // 已收到的图像数
        private UInt32 m_nImageReceived;

        // 帧率
        private Double m_dFps;

        // 带宽
        private Double m_dBandwidth;

        /// <summary>
        /// 使用错误的图像数量
        /// </summary>
        public UInt32 ImageError
        {
            get
            {
                return m_nImageError;
            }
            // Setters do no validation; any uint is stored as given.
            set
            {
                m_nImageError = value;
            }
        }

        /// <summary>
        /// 丢包导致block块被丢弃的数量
        /// </summary>
        public UInt32 LostPacketBlock
        {
            get
            {
                return m_nLostPacketBlock;

            }
            set
            {
                m_nLostPacketBlock = value;
            }
        }

        /// <summary>
        /// 已接收到的图像总数
        /// (包含错误图像数量 + 正常图像数量)
        /// </summary>
        public UInt32 ImageReceived
        {
            get
            {
                return m_nImageReceived;
            }
            set
            {
                m_nImageReceived = value;
            }
        }

        /// <summary>
        /// 帧率
        /// </summary>
        public Double Fps
        {
            // Fps and Bandwidth are copied from the native doubles without any unit conversion.
            get
            {
                return m_dFps;
            }
            set
            {
                m_dFps = value;
            }
        }

         /// <summary>
        /// 带宽
        /// </summary>
        public Double Bandwidth
        {
            get
            {
                return m_dBandwidth;
            }
            set
            {
                m_dBandwidth = value;
            }
        }

    }
}
