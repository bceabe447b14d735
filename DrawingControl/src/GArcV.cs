/*
 * Draws a fixed open circular arc with the gold selected pen, getting both end points by rotating
 * the point one radius to the right of center.
 */
using System.Windows.Media;
using System.Windows;

namespace DrawingControl
{
    public class GArcV : DrawingBase
    {
        public Point center;
        public double radius;
        public double startrad;
        public double sweeprad;
        public GArcV(Point center, double radius, double startrad, double sweeprad)
        {
            this.center = center;
            this.radius = radius;
            this.startrad = startrad;
            this.sweeprad = sweeprad;
        }

        public override void Draw(bool isSelected)
        {
            Pen pen = penSelected;
            using (DrawingContext drawingContext = Visual.RenderOpen())
            {
                Point p = this.center;
                p.X += this.radius;

                // RotateTransform takes degrees, so startrad and sweeprad are used as degrees.
                // With center (0,0), radius 10, startrad 90 and sweeprad 90, the point (10,0) maps
                // to (0,10) and (-10,0).
                RotateTransform rt1 = new RotateTransform(this.startrad, this.center.X, this.center.Y);
                RotateTransform rt2 = new RotateTransform(this.startrad + this.sweeprad, this.center.X, this.center.Y);

                // ArcSegment needs this flag to choose the longer of the two arcs joining the end
                // points, which a sweep over 180 requires.
                bool isLargeArc = this.sweeprad > 180;

                Point p1 = rt1.Transform(p);  // 绕center旋转
                Point p2 = rt2.Transform(p);

                //创建弧
                PathGeometry path = new PathGeometry();
                PathFigure pf = new PathFigure();
                pf.IsFilled = false;

                pf.StartPoint = p1;

                // Positive angles rotate clockwise in WPF's y-down space, so a clockwise arc
                // follows the sweep from p1 to p2.
                ArcSegment arcSeg = new ArcSegment(p2, new Size(this.radius, this.radius), 0.0, isLargeArc, SweepDirection.Clockwise, true);

                pf.Segments.Add(arcSeg);

                path.Figures.Add(pf);

                drawingContext.DrawGeometry(Brushes.Transparent, pen, path);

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
