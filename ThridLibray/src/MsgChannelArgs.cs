/*
 * Immutable event arguments for a message-channel notification. They hold an event kind, channel,
 * block id, timestamp and list of parameter names, all fixed at construction.
 */
using System.Collections.Generic;

namespace ThridLibray
{
    public class MsgChannelArgs : System.EventArgs, IMsgChannelArgs
    {
        private MsgChannelEvent m_nEventID;
        private ushort m_nChannelId;
        private ulong m_ulBlockId;
        private ulong m_ulTimestamp;
        private List<string> m_ParamNames;

        public virtual MsgChannelEvent EventID
        {
            get { return m_nEventID; }
        }

        public virtual ulong BlockID
        {
            get { return m_ulBlockId; }
        }

        public virtual ushort ChannelID
        {
            get { return m_nChannelId; }
        }

        public virtual ulong Timestamp
        {
            get { return m_ulTimestamp; }
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by one handler are seen by anyone else
        /// holding these args. It is null when built with the default constructor.
        /// </summary>
        public virtual List<string> ParamNames
        {
            get { return m_ParamNames; }
        }

        internal MsgChannelArgs()
            : this(0, 0, 0, 0, null)
        {
        }


        internal MsgChannelArgs(ushort nEventID, ushort uChannel, ulong ulBlockID, ulong ulTimestamp, List<string> paramNames)
        {
            // A raw number with no matching MsgChannelEvent member is kept as that number, because
            // enum casts do not validate.
            m_nEventID = (MsgChannelEvent)(nEventID);
            m_ulBlockId = ulBlockID;
            m_nChannelId = uChannel;
            m_ulTimestamp = ulTimestamp;
            m_ParamNames = paramNames;
        }
    }
}
