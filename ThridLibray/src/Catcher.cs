using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    [ComVisible(true)]
    public class Catcher
    {
        /// <summary>
        /// Reports the exception, with its type and stack, to the trace listeners and returns, so
        /// the catch blocks that call it go on to their own failure result.
        /// </summary>
        public static void Show(Exception exception)
        {
            System.Diagnostics.Trace.TraceError("Exception caught:\n" + exception);
        }
    }
}
