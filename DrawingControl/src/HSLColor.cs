/*
 * Holds one WPF Color in the settable property c and adds no behaviour of its own.
 */
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace DrawingControl
{
    public class HSLColor
    {
        public Color c {  get; set; }
    }
}
