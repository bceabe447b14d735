/*
 * Keeps a rectangle that can only slide and stretch horizontally, inside the x range of the
 * rectangle it was built with. Draw rebuilds the two side handles from the current rectangle each
 * time, so HitTest sees handles from the last Draw and none before the first. A caller passes a
 * hit handle, or null for a move, to SetTransform, which clamps the change to the range and then
 * raises ChangeSizeEvent.
 */
using System;

using System.Windows;
using System.Windows.Media;


namespace DrawingControl
{
    public class GRectPick : DrawingBase
    {
        public Action ChangeSizeEvent;

        public Rect RectPick { get; set; }

        double limitMinX;
        double limitMaxX;

        Point startPoint;

        public GRectPick(Rect rectPick) : base()
        {
            this.RectPick = rectPick;
            // The range is fixed here; CreatePoint later changes the rectangle but not these
            // limits.
            limitMinX = this.RectPick.TopLeft.X;
            limitMaxX = this.RectPick.BottomRight.X;
        }

        private void CreateExtendPoint()  // 创建左右两个中点 2个扩展点
        {
            this.extendPoints.Clear();

            double x1 = this.RectPick.TopLeft.X; double x2 = (this.RectPick.TopLeft.X + this.RectPick.BottomRight.X) / 2; double x3 = this.RectPick.BottomRight.X;

            double y1 = this.RectPick.TopLeft.Y; double y2 = (this.RectPick.TopLeft.Y + this.RectPick.BottomRight.Y) / 2; double y3 = this.RectPick.BottomRight.Y;

            HTPBase p = new HTPTriangle(HTPTriangle.Right);   // Left
            p.ExtendType = PointExtendType.ResizeLeft;
            p.P = new Point(x1, y2);
            this.extendPoints.Add(p);

            p = new HTPTriangle(HTPTriangle.Left);       // Right
            p.ExtendType = PointExtendType.ResizeRight;
            p.P = new Point(x3, y2);
            this.extendPoints.Add(p);

            
        }

        public override void CreatePoint(Point p, bool isChangeLast = false)
        {
            if (isChangeLast)
            {
                this.RectPick = new Rect(this.startPoint, p);
            }
            else
            {
                this.startPoint = p;
                this.RectPick = new Rect(p, p);
            }
        }

        public override void Draw(bool isSelected = false)
        {
            this.IsSelect = isSelected;

            Brush brush = isSelected ? this.brushSelected : this.brushNormal;
            Pen pen = isSelected ? this.penSelected : this.penNormal;

            using (DrawingContext drawingContext = Visual.RenderOpen())
            {

                drawingContext.DrawRectangle(Brushes.Transparent, pen, this.RectPick);

                CreateExtendPoint();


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
                // Shrinks the step so the rectangle stops at a limit. With limits 0..100 and
                // rectangle 20..60, v.X -30 becomes -20, giving 0..40, and v.X 50 becomes 40,
                // giving 60..100.
                if (this.RectPick.TopLeft.X + v.X < this.limitMinX)
                    v.X = this.limitMinX - this.RectPick.TopLeft.X;
                if (this.RectPick.BottomRight.X + v.X > this.limitMaxX)
                    v.X = this.limitMaxX - this.RectPick.BottomRight.X;
                // The vertical part of the offset is dropped, so moves stay horizontal.
                v.Y = 0;
                this.RectPick = Rect.Offset(this.RectPick, v);
            }
            else  // 缩放
            {
                Point topLeft = this.RectPick.TopLeft;
                Point bottomRight = this.RectPick.BottomRight;

                switch (pe.ExtendType)
                {
                    case PointExtendType.ResizeLeft:
                        topLeft.X += v.X;
                        // An edge cannot pass the other one. With 20..60, dragging the left edge
                        // by 50 stops it at 60 and leaves zero width.
                        if (topLeft.X > bottomRight.X)
                            topLeft.X = bottomRight.X;
                        break;
                    case PointExtendType.ResizeRight:
                        bottomRight.X += v.X;
                        if (topLeft.X > bottomRight.X)
                            bottomRight.X = topLeft.X;
                        break;
                    
                    default:
                        break;
                }

                // Both edges are then clamped to the range, also for handle types other than the
                // two side ones, which leave the edges where they were.
                if (topLeft.X < this.limitMinX)
                    topLeft.X = this.limitMinX;
                if (bottomRight.X > this.limitMaxX)
                    bottomRight.X = this.limitMaxX;
                this.RectPick = new Rect(topLeft, bottomRight);

                
            }

            // Raised after every call, moves included, even when clamping left the rectangle
            // unchanged.
            this.ChangeSizeEvent?.Invoke();
        }

        
    }
}
