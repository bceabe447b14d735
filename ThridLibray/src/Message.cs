/*
 * Immutable log record of a timestamp, text and type. Callers create it and LogHelper consumes it,
 * formatting its own lines from the three properties.
 */
using System;

namespace ThridLibray
{
    /// <summary>
    /// 信息用户格式化
    /// </summary>
    public class Message
    {
        /// <summary>
        /// 信息时间
        /// </summary>
        private DateTime _DateTime;

        /// <summary>
        /// 相关信息
        /// </summary>
        private String _Message;

        /// <summary>
        /// 信息类型
        /// </summary>
        private MessageType _Type;

        public DateTime DateTime
        {
            get { return this._DateTime; }
        }

        public String Text
        {
            get { return this._Message; }
        }

        public MessageType Type
        {
            get { return _Type; }
        }

        /// <summary>
        /// Empty text with type UnKnown, stamped with the current time through the chained
        /// constructors.
        /// </summary>
        public Message()
            : this("", MessageType.UnKnown)
        {

        }

        public Message(String str, MessageType type)
            : this(System.DateTime.Now, str, type)
        {
        }

        public Message(DateTime dt, String str, MessageType type)
        {
            this._DateTime = dt;
            this._Message = str;
            this._Type = type;
        }

        /// <summary>
        /// Declared without override, so it hides object.ToString. Only a call through a
        /// Message-typed reference reaches this tab-separated, newline-terminated form.
        /// </summary>
        public string ToString()
        {
            return _DateTime.ToString() + "\t" + Text + "\n";
        }
    }
}
