using System.Runtime.InteropServices;

namespace ThridLibray
{
    /// <summary>
    /// A named enum entry, marked custom by default; only internal code can create non-custom
    /// names.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class EnumName : IEnumName
    {
        private string m_name = string.Empty;
        private bool m_custom = true;

        public string Name { get { return m_name; } }
        internal bool IsCustom { get { return m_custom; } }
        public EnumName(string name)
            : this(name, true)
        {
        }
        internal EnumName(string name, bool custom)
        {
            m_name = name;
            m_custom = custom;
        }
    }
}
