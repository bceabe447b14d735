/*
 * A GRectS variant that stays centered while resized. It cannot be moved, and each handle drag
 * moves the opposite side by the opposite amount. It is built from a Rect and rebuilds its eight
 * handles through its own private builder. Unlike the base, its CreatePoint and SetTransform
 * overrides do not raise RectChangeEvent.
 */
using System.Windows;
using System.Windows.Media;

namespace DrawingControl
{
    public class GRectSC : GRectS
    {
        public GRectSC(Rect rect)
            : base()
        {
            // Marks the rectangle as not movable, and SetTransform enforces this by returning on a
            // null handle without any change.
            this.CanMove = false;
            this.RectS = rect;
            // The parameterless base constructor used here builds no handles, so they are built
            // here from the given rect.
            this.CreateExtendPoint();
        }

        private void CreateExtendPoint()  // 创建四个角点和四个中点 8个扩展点
        {
            // Builds the same eight handles in the same order as the base, so HitTest again
            // prefers corners over edge midpoints.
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
            // The first call sets both corners to p; later calls span from that first point to p,
            // rebuilding the handles.
            if (isChangeLast)
            {
                this.RectS = new Rect(this.startPoint, p);
                this.CreateExtendPoint();
            }
            else
            {
                this.startPoint = p;
                this.RectS = new Rect(p, p);
            }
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

        public override void SetTransform(Vector v,HTPBase pe = null)  // 缩放
        {
            if (pe == null)
            {
                return;
            }
            else
            {
                Point topLeft = this.RectS.TopLeft;
                Point bottomRight = this.RectS.BottomRight;

                // Every case shifts both opposite sides by mirrored amounts, keeping the center
                // fixed. For example, (10,10)-(30,30) with ResizeRight and v.X 5 becomes
                // (5,10)-(35,30): width 30, center still (20,20).
                switch (pe.ExtendType)
                {
                    case PointExtendType.ResizeTopLeft:
                        // A corner drag changes both axes at once. TopLeft with v (2,3) turns
                        // (10,10)-(30,30) into (12,13)-(28,27).
                        topLeft.X += v.X; topLeft.Y += v.Y; bottomRight.X -= v.X; bottomRight.Y -= v.Y;
                        break;
                    case PointExtendType.ResizeBottomRight:
                        topLeft.X -= v.X; topLeft.Y -= v.Y; bottomRight.X += v.X; bottomRight.Y += v.Y;
                        break;
                    case PointExtendType.ResizeTopRight:
                        topLeft.X -= v.X; topLeft.Y += v.Y; bottomRight.X += v.X; bottomRight.Y -= v.Y;
                        break;
                    case PointExtendType.ResizeBottomLeft:
                        topLeft.X += v.X; topLeft.Y -= v.Y; bottomRight.X -= v.X; bottomRight.Y += v.Y;
                        break;
                    case PointExtendType.ResizeLeft:
                        topLeft.X += v.X; bottomRight.X -= v.X;
                        break;
                    case PointExtendType.ResizeRight:
                        topLeft.X -= v.X; bottomRight.X += v.X;
                        break;
                    case PointExtendType.ResizeTop:
                        topLeft.Y += v.Y; bottomRight.Y -= v.Y;
                        break;
                    case PointExtendType.ResizeBottom:
                        topLeft.Y -= v.Y; bottomRight.Y += v.Y;
                        break;
                    default:
                        break;
                }

                // If the sides cross, the Rect constructor reorders them and the center still
                // holds. For example, 10..30 with ResizeLeft v.X 15 gives left 25 and right 15,
                // stored as 15..25 around 20.
                this.RectS = new Rect(topLeft, bottomRight);

                // Rebuilds the handles so the next HitTest finds them at the new sides.
                this.CreateExtendPoint();
            }
        }
    }
}
