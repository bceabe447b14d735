/*
 * Draws one segment between two points given at construction, always with the gold selected pen;
 * isSelected is only recorded in IsSelect.
 */
using System.Windows.Media;
using System.Windows;

namespace DrawingControl
{
    public class GLineV : DrawingBase
    {
        Point start;

        Point end;

        public GLineV(Point start, Point end)
        {
            this.start = start;
            this.end = end;
        }

        public override void Draw(bool isSelected)
        {
            IsSelect = isSelected;
            Pen pen = penSelected;
            using (DrawingContext drawingContext = Visual.RenderOpen())
            {
                // The end points have no setter and CreatePoint and SetTransform leave them alone,
                // so this line never changes after construction.
                drawingContext.DrawLine(pen, start, end);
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
