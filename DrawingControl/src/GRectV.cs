/*
 * Edits a rotatable rectangle stored as a center, a half-width maxRadius, a half-height minRadius
 * and a startAngle in degrees. While drawing, CreatePoint records the drag's corners and
 * CreateGeometry turns them into those values; afterwards SetTransform moves, resizes or rotates
 * the shape by changing them directly. Every change rebuilds the five handles through
 * CreateExtendPoint, and SetTransform looks handles up by their index in that list, so that order
 * must be kept. Draw raises SelectEvent when selected, and SetTransform raises RefreshEvent after
 * each edit.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace DrawingControl
{
    public class GRectV : DrawingBase
    {
        /// <summary>
        /// Draw raises this with the shape on every call made with isSelected true, after the
        /// visual is rendered.
        /// </summary>
        public Action<GRectV> SelectEvent;
        /// <summary>
        /// Raised at the end of every SetTransform call, once the handles are rebuilt.
        /// </summary>
        public Action RefreshEvent;

        /// <summary>
        /// Corners of the creation drag, read only by CreatePoint and CreateGeometry.
        /// </summary>
        private Point drawStart, drawEnd;
        /// <summary>
        /// 椭圆的中心
        /// </summary>
        public Point center;

        /// <summary>
        ///第一累模 
        /// </summary>
        public double maxRadius;

        /// <summary>
        /// 第二累模
        /// </summary>
        public double minRadius;

        /// <summary>
        /// Turn in degrees about center, used both for the rectangle and for the handles.
        /// </summary>
        public double startAngle = 0;
        public GRectV()
        {
        }


        /// <summary>
        /// Sets the shape directly instead of by a drag, with half-sizes as radii, and rebuilds the
        /// handles so it can be edited at once.
        /// </summary>
        public void SetGRectV(Point center, double maxRadius, double minRadius, double startAngle)
        {
            this.center = center;
            this.maxRadius = maxRadius;
            this.minRadius = minRadius;
            this.startAngle = startAngle;
            this.CreateExtendPoint();
        }
        /// <summary>
        /// The first call stores only the start point. Later calls accept an end strictly right of
        /// and below the start; otherwise they force end = start + (1,1), a 1×1 box with half-sizes
        /// of 0.5. Example: start (10,10) and pointer (5,30) give end (11,11).
        /// </summary>
        public override void CreatePoint(Point p, bool isChangeLast = false)
        {
            if (!isChangeLast)
                this.drawStart = p;
            else
            {
                if (p.X > drawStart.X && p.Y > drawStart.Y)
                {
                    this.drawEnd = p;
                }
                else
                {
                    this.drawEnd.X = drawStart.X + 1;
                    this.drawEnd.Y = drawStart.Y + 1;
                }
                this.CreateGeometry();
                this.CreateExtendPoint();
            }
        }
        public override void Draw(bool isSelected = false)
        {
            this.IsSelect = isSelected;
            Brush br = isSelected ? this.brushSelected : this.brushNormal;
            Pen p = isSelected ? this.penSelected : this.penNormal;

            #region Rectangle
            using (DrawingContext dc = this.Visual.RenderOpen())
            {
                // Example: center (50,40), maxRadius 30 and minRadius 10 span (20,30) to (80,50)
                // before the rotation is pushed.
                Point rStart = center;
                rStart.X -= maxRadius;
                rStart.Y -= minRadius;

                Point rEnd = center;
                rEnd.X += maxRadius;
                rEnd.Y += minRadius;

                RotateTransform rotateTransform = new RotateTransform(startAngle, center.X, center.Y);
                dc.PushTransform(rotateTransform);
                dc.DrawRectangle(Brushes.Transparent, p, new Rect(rStart, rEnd));
                dc.Pop();

                foreach (var item in this.extendPoints)
                {
                    // Passing startAngle turns the square handles to line up with the rotated
                    // edges.
                    Geometry g = item.GetDrawGeometry(this.ScaleSize, startAngle);
                    dc.DrawGeometry(br, penPoint, g);
                }

                dc.Close();
            }

            if (isSelected)
            {
                this.SelectEvent?.Invoke(this);
            }
            #endregion
        }

        public override void SetTransform(Vector v, HTPBase pe = null)
        {
            if (pe == null) //移动
            {
                // A move shifts only the centre; the radii and the angle stay the same.
                this.center += v;
            }
            else
            {
                double dis = 0;
                Point p;
                switch (pe.ExtendType)
                {
                    case PointExtendType.ResizeLeft:
                        p = this.extendPoints[0].P;
                        // dis is the change in the handle's distance from the centre, so moving a
                        // handle that is 50 away to 60 away gives +10. Because the centre stays
                        // fixed, both sides move, and the width grows by 2·dis whether Left or
                        // Right is dragged.
                        dis = (p + v - center).Length - (p - center).Length;
                        // A drag that would make the half-size zero or negative is dropped, not
                        // clamped.
                        if (this.maxRadius + dis > 0 )
                        {
                            this.maxRadius += dis;
                        }
                        break;
                    case PointExtendType.ResizeRight:
                        p = this.extendPoints[1].P;
                        dis = (p + v - center).Length - (p - center).Length;
                        if (this.maxRadius + dis > 0)
                        {
                            this.maxRadius += dis;
                        }
                        break;
                    case PointExtendType.ResizeTop:
                        p = this.extendPoints[2].P;
                        dis = (p + v - center).Length - (p - center).Length;
                        if (this.minRadius + dis > 0)
                        {
                            this.minRadius += dis;
                        }
                        break;
                    case PointExtendType.ResizeBottom:
                        p = this.extendPoints[3].P;
                        dis = (p + v - center).Length - (p - center).Length;
                        if (this.minRadius + dis > 0)
                        {
                            this.minRadius += dis;
                        }
                        break;
                    case PointExtendType.Rotate:
                        p = this.extendPoints[4].P;
                        // GetRotation here returns degrees, the same unit as startAngle.
                        startAngle += this.GetRotation(center, p, p + v);
                        break;
                }
                
            }
            // Also runs after a move, so the handles follow the new centre.
            this.CreateExtendPoint();
            RefreshEvent?.Invoke();
        }

        /// <summary>
        /// 创建图形
        /// </summary>
        private void CreateGeometry()
        {
            // Example: drawStart (10,20) and drawEnd (70,60) give center (40,40), maxRadius 30 and
            // minRadius 20, which stay positive because CreatePoint keeps the end right of and
            // below the start.
            center.X = (drawStart.X + drawEnd.X) / 2;
            center.Y = (drawStart.Y + drawEnd.Y) / 2;
            maxRadius = (drawEnd.X - drawStart.X) / 2;
            minRadius = (drawEnd.Y - drawStart.Y) / 2;
        }

        /// <summary>
        /// 创建控制点
        /// </summary>
        private void CreateExtendPoint()
        {
            // Handles are placed on the unrotated edge midpoints and then turned by startAngle
            // about center. Their order, left, right, top, bottom, rotate, gives the indices 0–4
            // that SetTransform uses.
            this.extendPoints.Clear();
            Point left = center;
            left.X -= maxRadius;
            Point right = center;
            right.X += maxRadius;
            Point top = center;
            top.Y -= minRadius;
            Point bottom = center;
            bottom.Y += minRadius;
            Point rotate = top;
            // The rotate handle sits 10 units beyond the top edge before the turn.
            rotate.Y -= 10;

            RotateTransform rotateTransform = new RotateTransform(startAngle, center.X, center.Y);

            HTPBase pe;
            //left
            pe = new HTPRect() { ExtendType = PointExtendType.ResizeLeft };
            pe.P = rotateTransform.Transform(left);
            extendPoints.Add(pe);
            //right
            pe = new HTPRect() { ExtendType = PointExtendType.ResizeRight };
            pe.P = rotateTransform.Transform(right);
            extendPoints.Add(pe);

            //top
            pe = new HTPRect() { ExtendType = PointExtendType.ResizeTop };
            pe.P = rotateTransform.Transform(top);
            extendPoints.Add(pe);

            //bottom
            pe = new HTPRect() { ExtendType = PointExtendType.ResizeBottom };
            pe.P = rotateTransform.Transform(bottom);
            extendPoints.Add(pe);

            //rotate
            pe = new HTPPoint() { ExtendType = PointExtendType.Rotate };
            pe.P =rotateTransform.Transform(rotate);
            extendPoints.Add(pe);
        }

        /// <summary>
        /// 计算两个向量的角度
        /// 逆时针方向为负,顺时针方向为正
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <param name="C"></param>
        /// <returns></returns>
        private double GetRotation(Point A, Point B, Point C)
        {
            double disab_X = B.X - A.X;
            double disab_Y = B.Y - A.Y;

            double disac_X = C.X - A.X;
            double disac_Y = C.Y - A.Y;

            // Converts the atan2 difference to degrees and wraps it into [-180, 180], so crossing
            // the ±180 line does not jump. Example: B at 170° and C at -170° give -340, which
            // wraps to +20.
            double degrees = (Math.Atan2(disac_Y, disac_X) - Math.Atan2(disab_Y, disab_X)) * 180.0 / Math.PI;

            if (degrees < -180) degrees += 360;
            if (degrees > 180) degrees -= 360;

            return degrees;
        }
    }
}
