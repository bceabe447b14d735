/*
 * Draws a set of polylines as one geometry with the gold selected pen, each inner list becoming a
 * separate open figure of straight segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Media;
using System.Windows;


namespace DrawingControl
{
    public class GContour : DrawingBase
    {
        public List<List<Point>> Points { get; set; }

        public GContour (List<List<Point>> points)
        {
            Points = points;
        }

        public override void Draw(bool isSelected)
        {
            IsSelect = isSelected;
            Pen pen = penSelected;
            // Sets the shared selected pen to thickness 1 in place, so the outline ignores
            // ScaleSize until the ScaleSize setter rewrites it.
            pen.Thickness = 1;
            using (DrawingContext drawingContext = Visual.RenderOpen())
            {
                PathGeometry path = new PathGeometry();
                foreach (var lines in this.Points) {
                    // Empty lists are skipped. A one-point list still adds a figure with a start
                    // point and no segments.
                    if (lines.Count < 1)
                        continue;
                    PathFigure pathFigure = new PathFigure();
                    pathFigure.StartPoint = lines[0];
                    for (int i = 1; i < lines.Count; i++)
                    {
                        pathFigure.Segments.Add(new LineSegment(lines[i], true));
                    }

                    path.Figures.Add(pathFigure);
                }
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
