/*
 * Draws a filled dot at P of radius Size times ScaleSize, red normally and gold when selected, and
 * reports selection and moves through two callbacks.
 */
using System;

using System.Windows.Media;
using System.Windows;


namespace DrawingControl
{
    public class GPoint : DrawingBase
    {
        public Action<GPoint> TransformEvent;

        public Action<GPoint> SelectEvent;


        public double Size { get; set; } = 4;

        public Point P { get; set; }

        public GPoint()
        {
            this.P = default(Point);
        }

        public GPoint(Point p)
        {
            this.P = p;
        }

        public override void Draw(bool isSelected)
        {
            this.IsSelect = isSelected;

            Brush brush = isSelected ? this.brushSelected : this.brushNormal;
            Pen pen = isSelected ? this.penSelected : this.penNormal;

            using (DrawingContext drawingContext = Visual.RenderOpen())
            {
                drawingContext.DrawEllipse(brush, pen, this.P, this.Size * this.ScaleSize, this.Size * this.ScaleSize);
                drawingContext.Close();
            }

            if (isSelected) {
                // Raised after rendering on every Draw(true) call, not only when the selection
                // state changes.
                SelectEvent?.Invoke(this);
            }
        }

        public override void CreatePoint(Point p, bool isChangeLast = false)
        {
            this.P = p;
        }


        public override void SetTransform(Vector v,HTPBase pe = null)
        {
            // Moves P by the whole offset whatever handle is passed, then notifies. It does not
            // redraw, so the caller must call Draw to show the new position.
            this.P += v;

            TransformEvent?.Invoke(this);
        }
    }
}
