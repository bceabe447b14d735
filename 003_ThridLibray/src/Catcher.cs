using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    [ComVisible(true)]
    public class Catcher
    {
        /// <summary>
        /// Wraps and throws again instead of showing anything, so the catch blocks that call it
        /// still end with an exception and lose the original stack.
        /// </summary>
        public static void Show(Exception exception)
        {
            throw new Exception("Exception caught:\n" + exception.Message);
        }
    }
}
