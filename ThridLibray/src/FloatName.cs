using System.Runtime.InteropServices;

namespace ThridLibray
{
    /// <summary>
    /// A named float entry, marked custom by default; only internal code can create non-custom
    /// names.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class FloatName : IFloatName
    {
        private string m_name = string.Empty;
        private bool m_custom = true;

        public string Name { get { return m_name; } }
        internal bool IsCustom { get { return m_custom; } }
        public FloatName(string name)
            : this(name, true)
        {
        }
        internal FloatName(string name, bool custom)
        {
            m_name = name;
            m_custom = custom;
        }
    }
}
