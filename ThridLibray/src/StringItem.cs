/*
 * Holds the text of one enumeration entry behind a read-write Item property.
 */
using System.Runtime.InteropServices;

namespace ThridLibray
{
    /// <summary>
    /// 枚举项选项
    /// </summary>
    class StringItem : IStringItem
    {
        /// <summary>
        /// Marks the field to be marshaled as a pointer to a null-terminated UTF-16 string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        private string m_item;

        /// <summary>
        /// 枚举项选项
        /// </summary>
        public virtual string Item
        {
            get
            {
                return m_item;
            }
            set
            {
                this.m_item = value;
            }
        }
    }
}
