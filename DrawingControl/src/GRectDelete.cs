/*
 * A GRectS whose rectangle is given and read back as an integer System.Drawing rectangle, drawn
 * with a translucent fill under eight opaque resize handles. The Rectangle constructor converts to
 * RectS and builds handles with its own private builder, which lays them out in the same order as
 * the base. The inherited CreatePoint and SetTransform rebuild them with the base builder instead.
 */
using System.Windows;
using System.Windows.Media;

using Drawing = System.Drawing;

namespace DrawingControl
{
    public class GRectDelete : GRectS
    {
        public Drawing.Rectangle RectResult
        {
            get
            {
                // The int cast truncates toward zero, so an X of 10.7 reads back as 10 and -2.5 as
                // -2.
                return new System.Drawing.Rectangle((int)(RectS.X), (int)(RectS.Y), (int)(RectS.Width), (int)(RectS.Height));
            }
        }
        /// <summary>
        /// Leaves RectS as the zero rect with no handles. Handles appear only once the inherited
        /// CreatePoint with isChangeLast or SetTransform rebuilds them.
        /// </summary>
        public GRectDelete() : base()
        {

        }

        public GRectDelete(Drawing.Rectangle rect) : base()
        {
            RectS = new Rect(rect.X, rect.Y, rect.Width, rect.Height);
            this.CreateExtendPoint();
        }

        private void CreateExtendPoint()  // 创建四个角点和四个中点 8个扩展点
        {
            // Clearing first keeps exactly eight handles no matter how often this runs.
            this.extendPoints.Clear();

            double x1 = this.RectS.TopLeft.X; double x2 = (this.RectS.TopLeft.X + this.RectS.BottomRight.X) / 2; double x3 = this.RectS.BottomRight.X;

            double y1 = this.RectS.TopLeft.Y; double y2 = (this.RectS.TopLeft.Y + this.RectS.BottomRight.Y) / 2; double y3 = this.RectS.BottomRight.Y;

            HTPBase p = new HTPRect();        // TopLeft
            p.ExtendType = PointExtendType.ResizeTopLeft;
            p.P = new Point(x1, y1);
            this.extendPoints.Add(p);

            p = new HTPRect();       // TopRight
            p.ExtendType = PointExtendType.ResizeTopRight;
            p.P = new Point(x3, y1);
            this.extendPoints.Add(p);

            p = new HTPRect();       // BottomLeft
            p.ExtendType = PointExtendType.ResizeBottomLeft;
            p.P = new Point(x1, y3);
            this.extendPoints.Add(p);

            p = new HTPRect();       // BottomRight
            p.ExtendType = PointExtendType.ResizeBottomRight;
            p.P = new Point(x3, y3);
            this.extendPoints.Add(p);

            p = new HTPRect();       // Left
            p.ExtendType = PointExtendType.ResizeLeft;
            p.P = new Point(x1, y2);
            this.extendPoints.Add(p);

            p = new HTPRect();       // Right
            p.ExtendType = PointExtendType.ResizeRight;
            p.P = new Point(x3, y2);
            this.extendPoints.Add(p);

            p = new HTPRect();       // Top
            p.ExtendType = PointExtendType.ResizeTop;
            p.P = new Point(x2, y1);
            this.extendPoints.Add(p);

            p = new HTPRect();       // Bottom
            p.ExtendType = PointExtendType.ResizeBottom;
            p.P = new Point(x2, y3);
            this.extendPoints.Add(p);
        }
        public override void Draw(bool isSelected = false)
        {
            this.IsSelect = isSelected;

            Brush brush = isSelected ? this.brushSelected : this.brushNormal;
            Pen pen = isSelected ? this.penSelected : this.penNormal;

            using (DrawingContext drawingContext = Visual.RenderOpen())
            {
                // The fill and outline are drawn at 30% opacity and popped before the handles, so
                // the handles draw fully opaque in the same brush.
                drawingContext.PushOpacity(0.3);
                drawingContext.DrawRectangle(brush, pen, this.RectS);
                drawingContext.Pop();

                foreach (HTPBase p in this.extendPoints)    // 扩展点
                {
                    Geometry geometry = p.GetDrawGeometry(this.ScaleSize, 0);
                    drawingContext.DrawGeometry(brush, this.penPoint, geometry);
                }

                drawingContext.Close();
            }
        }
    }
}
