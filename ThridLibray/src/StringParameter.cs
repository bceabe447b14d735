/*
 * Wraps one CLC_StringNode so callers can read and write its string value, turning a null node or
 * an exception into an empty or false result. Dispose releases the node and sets the field to
 * null, after which GetValue returns an empty string and SetValue returns false.
 */
using Dahua.LConv;
using System;


namespace ThridLibray
{
    /// <summary>
    /// 字符串类型参数用来存储枚举类型，字符串类型
    /// </summary>
    class StringParameter : IStringParameter, IDisposable
    {
        /// <summary>
        /// 获取GenICam字符串节点。
        /// </summary>
        public StringParameter(CLC_StringNode node)
        {
            m_node = node;
        }

        /// <summary>
        /// 获取节点值。
        /// </summary>
        public virtual string GetValue()
        {
            string value = String.Empty;
            try
            {
                if (m_node == null)
                {
                    return value;
                }

                // Exceptions from the node are reported through Catcher and never reach the
                // caller.
                m_node.getValue(out value);

                return value;
            }
            catch (Exception ex)
            {
                ThridLibray.Catcher.Show(ex);
                return value;
            }
        }

        /// <summary>
        /// 设置节点值。
        /// </summary>
        ///<param name="value">输入值</param>
        public virtual bool SetValue(string value)
        {
            try
            {
                if (m_node != null)
                {
                    // Returns the node's own success flag; false comes back for a null node or a
                    // caught exception.
                    return m_node.setValue(value);
                }
            }
            catch (Exception ex)
            {
                ThridLibray.Catcher.Show(ex);
            }
            return false;
        }

        /// <summary>
        /// 释放内存数据块中的"StringParameterDataBlock"
        /// </summary>
        public virtual void Dispose()
        {
            if (m_node != null)
            {
                m_node.Dispose();
                m_node = null;
            }
        }

        /// <summary>
        ///节点指针
        /// </summary>
        private CLC_StringNode m_node = null;
    }
}
