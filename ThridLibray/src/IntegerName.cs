/*
 * Immutable name string with a custom flag; the public constructor always marks names custom,
 * while the internal one lets the library clear the flag.
 */
using System.Runtime.InteropServices;

namespace ThridLibray
{
    [ClassInterface(ClassInterfaceType.None)]
    public class IntegerName : IIntegerName
    {
        private string m_name = string.Empty;
        private bool m_custom = true;

        public string Name { get { return m_name; } }
        internal bool IsCustom { get { return m_custom; } }
        public IntegerName(string name)
            : this(name, true)
        {
        }
        internal IntegerName(string name, bool custom)
        {
            m_name = name;
            m_custom = custom;
        }
    }
}
