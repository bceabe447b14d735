/*
 * Draws a crosshair of two full-length lines with the red normal pen, whatever the selection
 * state.
 */
using System.Windows.Media;
using System.Windows;

namespace DrawingControl
{
    public class GCross:DrawingBase
    {
        public double Width { get; set; }

        public double Height { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public GCross(double width, double height, double X, double Y)
        {
            this.Width = width;
            this.Height = height;
            this.X = X;
            this.Y = Y;
        }


        public override void Draw(bool isSelected)
        {
            this.IsSelect = isSelected;

            Brush brush = this.brushNormal;
            Pen pen = this.penNormal;

            using (DrawingContext drawingContext = Visual.RenderOpen())
            {
                // The horizontal line runs at height Y from x 0 to Width, and the vertical one at
                // X from y 0 to Height. Both spans are measured from the visual's origin.
                drawingContext.DrawLine(pen, new Point(0, Y), new Point(Width , Y));
                drawingContext.DrawLine(pen, new Point(X, 0), new Point(X, Height));
                

                drawingContext.Close();
            }
        }

        public override void CreatePoint(Point p, bool isChangeLast = false)
        {
            
        }


        public override void SetTransform(Vector v, HTPBase pe = null)
        {
            
        }
    }
}
