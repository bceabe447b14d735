/*
 * Carries a stream event's block ID, channel, timestamp and status to handlers as read-only
 * values. Both constructors are internal, so instances come only from this library, and the
 * parameterless one gives zeros with EN_EVENT_STATUS_NORMAL.
 */
using System;
using Dahua.LConv;

namespace ThridLibray
{
    /// <summary>
    /// 流通道异常事件递包。
    /// </summary>
    public class StreamEventArgs : EventArgs, IStreamEventArgs
    {
        private UInt64 m_ulBlockID;
        private UInt32 m_uChannel;
        private UInt64 m_ulTimestamp;
        private StreamEventStatus m_eStreamEventStatus;

        /// <summary>
        /// FrameId
        /// </summary>
        public virtual UInt64 BlockID
        {
            get
            {
                return m_ulBlockID;
            }
        }

        /// <summary>
        /// 通道ID
        /// </summary>
        public virtual UInt32 Channel
        {
            get
            {
                return m_uChannel;
            }
        }

        /// <summary>
        /// 时间戳。
        /// </summary>
        public virtual UInt64 Timestamp
        {
            get
            {
                return m_ulTimestamp;
            }
        }

        /// <summary>
        /// 流事件状态。
        /// </summary>
        public virtual StreamEventStatus StreamEventStatus
        {
            get
            {
                return m_eStreamEventStatus;
            }
        }
        internal StreamEventArgs()
            : this(0, 0, 0, StreamEventStatus.EN_EVENT_STATUS_NORMAL)
        {

        }

        /// <summary>
        /// Values are stored as given and never change afterwards; each property just returns its
        /// field.
        /// </summary>
        internal StreamEventArgs(UInt64 ulBlockID, uint uChannel, UInt64 ulTimestamp, StreamEventStatus eStreamEventStatus)
        {
            m_ulBlockID = ulBlockID;
            m_uChannel = uChannel;
            m_ulTimestamp = ulTimestamp;
            m_eStreamEventStatus = eStreamEventStatus;
        }
    }
}
