/*
 * Draws a gold ring with a cross at its center, where P comes only from the constructor or the
 * public field.
 */
using System.Windows.Media;
using System.Windows;


namespace DrawingControl
{
    public class GPointC : DrawingBase
    {
        public Point P;

        public double Size { get; set; } = 6;

        public GPointC()
        { 
        }

        public GPointC(Point p)
        {
            P = p;
        }

        public override void Draw(bool isSelected)
        {
            this.IsSelect = isSelected;

            Brush brush = this.brushSelected;
            Pen pen = this.penSelected;

            using (DrawingContext drawingContext = Visual.RenderOpen())
            {
                drawingContext.DrawEllipse(Brushes.Transparent, pen, this.P, this.Size * this.ScaleSize, this.Size * this.ScaleSize);
                
                // Each cross arm reaches half the ring radius from P. With Size 6 and ScaleSize 1,
                // the ring has radius 6 and the lines run from P.X - 3 to P.X + 3 and from P.Y - 3
                // to P.Y + 3.
                Point p1 = new Point(P.X - Size / 2.0 * ScaleSize, P.Y);
                Point p2 = new Point(P.X + Size / 2.0 * ScaleSize, P.Y);

                Point p3 = new Point(P.X, P.Y - Size / 2.0 * ScaleSize);
                Point p4 = new Point(P.X, P.Y + Size / 2.0 * ScaleSize);
                drawingContext.DrawLine(pen, p1, p2);
                drawingContext.DrawLine(pen, p3, p4);

                drawingContext.Close();
            }
        }

        public override void CreatePoint(Point p,bool isChangeLast = false)
        {
 
        }


        public override void SetTransform(Vector v,HTPBase pe = null)
        {
            
        }
    }
}
