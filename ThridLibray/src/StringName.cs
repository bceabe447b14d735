using System;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    /// <summary>
    /// 字符串节点名称类
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class StringName : IStringName
    {
        /// <summary>
        /// 节点名称。
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }
        }

        /// <summary>
        /// 自定义节点。
        /// </summary>
        internal bool IsCustom
        {
            get
            {
                return m_custom;
            }
        }

        /// <summary>
        /// 实例化。
        /// </summary>
        /// <param name="name">节点名</param>
        public StringName(String name)
            : this(name, true)
        {

        }

        /// <summary>
        /// 节点名称
        /// </summary>
        private String m_name = String.Empty;

        /// <summary>
        /// true:自定义节点 ,false:标准节点
        /// </summary>
        private bool m_custom = true;

        /// <summary>
        /// 构造。
        /// </summary>
        /// <param name="name">节点名</param>
        /// <param name="custom">true:自定义节点 ,false:标准节点 </param>
        internal StringName(String name, bool custom)
        {
            // The public constructor always marks the node custom, so only code inside the library
            // can create a standard name. These assignments replace the field defaults, so a null
            // name stays null.
            m_name = name;
            m_custom = custom;
        }
    }
}
