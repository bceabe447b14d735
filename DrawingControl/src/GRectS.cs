/*
 * A selectable rectangle with eight resize handles, built either from a given Rect or by dragging
 * through CreatePoint. A first CreatePoint call anchors a corner, and later calls with
 * isChangeLast span from that anchor. SetTransform either moves the whole rectangle or moves the
 * edges named by a handle that HitTest found. Each such change rebuilds the handles from RectS and
 * raises RectChangeEvent with the new rectangle.
 */
using System;

using System.Windows;
using System.Windows.Media;


namespace DrawingControl
{
    public class GRectS : DrawingBase
    {
        public Action<Rect> RectChangeEvent;

        /// <summary>
        /// A public field, so assigning it directly leaves the handles in place until CreatePoint
        /// with isChangeLast or SetTransform rebuilds them.
        /// </summary>
        public Rect RectS;

        protected Point startPoint;

        public GRectS() : base()
        {

        }

        public GRectS(Rect rect) : base()
        {
            this.RectS = rect;
            this.CreateExtendPoint();
        }

        /// <summary>
        /// Corners are added before edge midpoints, and HitTest returns the first match, so a
        /// corner wins where handles overlap. On a zero-size rectangle all eight share one point
        /// and TopLeft is returned.
        /// </summary>
        private void CreateExtendPoint()  // 创建四个角点和四个中点 8个扩展点
        {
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

        public override void CreatePoint(Point p, bool isChangeLast = false)
        {
            if (isChangeLast)
            {
                // The Rect constructor orders the two points, so dragging up or left of the anchor
                // still gives a positive width and height.
                this.RectS = new Rect(this.startPoint, p);
                this.CreateExtendPoint();
            }
            else
            {
                // The anchor call gives a zero-size rectangle and keeps the old handles; they are
                // rebuilt on the next isChangeLast call.
                this.startPoint = p;
                this.RectS = new Rect(p, p);
            }

            this.RectChangeEvent?.Invoke(RectS);
        }

        public override void Draw(bool isSelected = false)
        {
            this.IsSelect = isSelected;

            Brush brush = isSelected ? this.brushSelected : this.brushNormal;
            Pen pen = isSelected ? this.penSelected : this.penNormal;

            using (DrawingContext drawingContext = Visual.RenderOpen())
            {

                drawingContext.DrawRectangle(Brushes.Transparent, pen, this.RectS);

                foreach (HTPBase p in this.extendPoints)    // 扩展点
                {
                    Geometry geometry = p.GetDrawGeometry(this.ScaleSize, 0);
                    drawingContext.DrawGeometry(brush, this.penPoint, geometry);
                }

                drawingContext.Close();
            }
        }

        public override void SetTransform(Vector v,HTPBase pe = null)
        {
            if (pe == null)  // 移动
            {
                this.RectS = Rect.Offset(this.RectS, v);
                this.CreateExtendPoint();
            }
            else  // 缩放
            {
                Point topLeft = this.RectS.TopLeft;
                Point bottomRight = this.RectS.BottomRight;

                // Each handle type moves only its own edges by the drag offset. TopRight, for
                // example, moves the top by v.Y and the right by v.X.
                switch (pe.ExtendType)
                {
                    case PointExtendType.ResizeTopLeft:
                        topLeft.X += v.X; topLeft.Y += v.Y;
                        break;
                    case PointExtendType.ResizeBottomRight:
                        bottomRight.X += v.X; bottomRight.Y += v.Y;
                        break;
                    case PointExtendType.ResizeTopRight:
                        topLeft.Y += v.Y; bottomRight.X += v.X;
                        break;
                    case PointExtendType.ResizeBottomLeft:
                        topLeft.X += v.X; bottomRight.Y += v.Y;
                        break;
                    case PointExtendType.ResizeLeft:
                        topLeft.X += v.X;
                        break;
                    case PointExtendType.ResizeRight:
                        bottomRight.X += v.X;
                        break;
                    case PointExtendType.ResizeTop:
                        topLeft.Y += v.Y;
                        break;
                    case PointExtendType.ResizeBottom:
                        bottomRight.Y += v.Y;
                        break;
                    default:
                        break;
                }

                // Dragging an edge past its opposite flips the rectangle through the Rect
                // constructor's ordering. From (0,0)-(10,10), ResizeLeft with v.X 15 gives left 15
                // and right 10, stored as X 10 with width 5, and the rebuilt handles follow the
                // new sides.
                this.RectS = new Rect(topLeft, bottomRight);

                this.CreateExtendPoint();
            }
            // Raised after both moves and resizes, also when an unhandled handle type left RectS
            // as it was.
            this.RectChangeEvent?.Invoke(RectS);
        }
    }
}
