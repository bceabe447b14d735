/*
 * Draws each point of the list as a gold dot of radius 2 times ScaleSize.
 */
using System.Collections.Generic;


using System.Windows.Media;
using System.Windows;

namespace DrawingControl
{
    public class GPointsV : DrawingBase
    {
        List<Point> points;

        public GPointsV(List<Point> lst)
        {
            // Keeps a reference to the caller's list rather than a copy, so points the caller adds
            // or removes appear on the next Draw.
            points = lst;
        }

        public override void Draw(bool isSelected)
        {
            IsSelect = isSelected;
            Brush brush = brushSelected;
            Pen pen = penSelected;
            // Zeroes the shared selected pen's thickness so each dot shows only its fill.
            pen.Thickness = 0;
            using (DrawingContext drawingContext = Visual.RenderOpen())
            {
                foreach (Point p in points)
                {
                    drawingContext.DrawEllipse(brush, pen, p, 2 * ScaleSize, 2 * ScaleSize);
                }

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
