/*
 * Fills a rectangle with a left-to-right gradient through the given colors, building a new brush
 * and new stops on every Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using System.Windows.Media;
using System.Windows;

using color = System.Windows.Media.Color;

namespace DrawingControl
{
    public class GColorBar : DrawingBase
    {
        public List<color> Colors { get; set; }

        public Rect RectColorBar { get; set; }
        public GColorBar(List<color> colors, Rect rectColorBar)
        {
            this.Colors = colors;
            this.RectColorBar = rectColorBar;
        }

        public override void CreatePoint(Point p, bool isChangeLast = false)
        {
            
        }

        public override void Draw(bool isSelected = false)
        {
            // Stop offsets divide by Count - 1, so fewer than two colors return early and leave
            // whatever the visual last held.
            if (this.Colors.Count < 2)
                return;

            this.IsSelect = isSelected;

            Pen pen = new Pen(Brushes.White, 0);
            // The start point (0,0.5) and end point (1,0.5) are relative to the filled rectangle,
            // so the gradient always spans its full width.
            Brush lg = new LinearGradientBrush();

            ((LinearGradientBrush)lg).StartPoint = new Point(0, 0.5);
            ((LinearGradientBrush)lg).EndPoint = new Point(1, 0.5);
            for (int i = 0; i < this.Colors.Count; i++)
            {
                // Stops are spread evenly from 0 to 1. With three colors they sit at 0, 0.5 and 1.
                GradientStop gs = new GradientStop(this.Colors[i], (double)i / (this.Colors.Count - 1));
                ((LinearGradientBrush)lg).GradientStops.Add(gs);
            }

            using (DrawingContext drawingContext = Visual.RenderOpen())
            {
                drawingContext.DrawRectangle(lg, pen, this.RectColorBar);

                drawingContext.Close();
            }
        }

        

        public override void SetTransform(Vector v, HTPBase pe = null)
        {
            
        }
    }
}
