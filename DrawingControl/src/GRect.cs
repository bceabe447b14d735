using System.Windows.Media;
using System.Windows;


namespace DrawingControl
{
    /// <summary>
    /// Plain outline rectangle shaped by two clicks; no handles, so it cannot be resized by
    /// dragging.
    /// </summary>
    public class GRect : DrawingBase
    {
        public Rect Rect { get; set; }

        private Point startPoint;

        public GRect()
            : base()
        {
            
        }

        public GRect(bool isDash)
            : base()
        {
            if (!isDash)
                return;
            this.brushNormal = Brushes.Transparent;
            // Dashed white pen when isDash is true: 5 units drawn, 4 skipped, scaled by the pen
            // width. False keeps the plain constructor's red pen.
            this.penNormal = new Pen(Brushes.White, 1 * this.ScaleSize);
            var dash = new DashStyle();
            dash.Offset = 0;
            dash.Dashes = new DoubleCollection();
            dash.Dashes.Add(5);
            dash.Dashes.Add(4);
            this.penNormal.DashStyle = dash;
        }

        public override void CreatePoint(Point p, bool isChangeLast = false)
        {
            if (isChangeLast)
            {
                this.Rect = new Rect(this.startPoint, p);
            }
            else
            {
                this.startPoint = p;
                this.Rect = new Rect(p, p);
            }
        }

        public override void Draw(bool isSelected = false)
        {
            this.IsSelect = isSelected;

            Brush brush = isSelected ? this.brushSelected : this.brushNormal;

            // The shape's own pen: red from the plain constructor, dashed white from isDash true.
            Pen pen = this.penNormal;

            using (DrawingContext drawingContext = Visual.RenderOpen())
            {
                // Null fill means only the outline takes part in hit testing.
                drawingContext.DrawRectangle(null, pen, this.Rect);

                drawingContext.Close();
            }
        }


        public override void SetTransform(Vector v,HTPBase pe = null)
        {
            
        }
    }
}
