/*
 * Draws a half-transparent marker centered on P, either a circle or a square, whose half-size is
 * Size times ScaleSize. CreatePoint only moves the center.
 */
using System.Windows.Media;
using System.Windows;

using System.Xml.Serialization;

namespace DrawingControl
{
    public class GArea : DrawingBase
    {
        public double Size { get; set; } = 4;

        public Point P { get; set; }

        public bool IsCircleNotRect = true;

        public GArea(double size, bool isCircleNotRect)
        {
            this.Size = size;
            this.IsCircleNotRect = isCircleNotRect;
            // 选中状态 白色
            this.brushSelected = Brushes.White;
            // The selected outline is white and zero-width, but a later ScaleSize assignment
            // resets this pen's thickness to ScaleSize.
            this.penSelected = new Pen(Brushes.White, 0);
        }

        public override void Draw(bool isSelected)
        {
            this.IsSelect = isSelected;

            Brush brush = isSelected ? this.brushSelected : this.brushNormal;
            Pen pen = isSelected ? this.penSelected : this.penNormal;

            using (DrawingContext drawingContext = Visual.RenderOpen())
            {
                // Everything drawn after this push in the same context is at half opacity.
                drawingContext.PushOpacity(0.5);
                
                if (IsCircleNotRect)
                {
                    drawingContext.DrawEllipse(brush, pen, this.P, this.Size * this.ScaleSize, this.Size * this.ScaleSize);
                }
                else
                {
                    // The square spans from P minus to P plus the scaled half-size. For example,
                    // Size 4 and ScaleSize 2 around (10,10) give corners (2,2) and (18,18),
                    // matching the circle's radius of 8.
                    Point p1 = this.P + new Vector(-Size * ScaleSize , -Size * ScaleSize);
                    Point p2 = this.P + new Vector(Size * ScaleSize, Size * ScaleSize);
                    Rect rect = new Rect(p1, p2);
                    drawingContext.DrawRectangle(brush, pen, rect);
                }

                

                drawingContext.Close();
            }
        }

        public override void CreatePoint(Point p, bool isChangeLast = false)
        {
            this.P = p;
        }


        public override void SetTransform(Vector v,HTPBase pe = null)
        {
            
        }

    }
}
