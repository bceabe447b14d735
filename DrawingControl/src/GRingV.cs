/*
 * Edits a ring sector: the band between minRadius and maxRadius around center, starting at
 * startAngle and spanning sweepAngle, both in degrees. CreatePoint collects a drag and
 * CreateGeometry derives the centre and radii from it. SetTransform then edits the values through
 * five handles that CreateExtendPoint rebuilds and that SetTransform finds by index. The left and
 * right handles change the angular extent, the two radius handles change the band, the rotate
 * handle turns the whole sector, and Draw outlines it with two radial lines and two arcs.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace DrawingControl
{
    public class GRingV : DrawingBase
    {
        private Point drawStart, drawEnd;
        /// <summary>
        /// 椭圆的中心
        /// </summary>
        public Point center;

        /// <summary>
        ///最小半径 
        /// </summary>
        public double minRadius;

        /// <summary>
        /// 最大半径 
        /// </summary>
        public double maxRadius;

        /// <summary>
        /// Angle in degrees with no bound. Larger values move clockwise on screen, because WPF's
        /// RotateTransform turns positive angles clockwise when y points down.
        /// </summary>
        public double startAngle = 0;

        /// <summary>
        /// Starts at a quarter turn, and SetTransform keeps it strictly between 0 and 360.
        /// </summary>
        public double sweepAngle = 90;

        public GRingV()
        {
        }
        public override void Draw(bool isSelected)
        {
            this.IsSelect = isSelected;
            Brush br = isSelected ? this.brushSelected : this.brushNormal;
            Pen p = isSelected ? this.penSelected : this.penNormal;

            using (DrawingContext dc = this.Visual.RenderOpen())
            {
                // start and end are the inner and outer points on the unrotated +X ray. Turning
                // them by startAngle gives the first radial edge, and turning them by startAngle +
                // sweepAngle gives the last.
                Point start = center;
                start.X += minRadius;
                Point end = center;
                end.X += maxRadius;

                RotateTransform r1 = new RotateTransform(startAngle, center.X, center.Y);
                RotateTransform r2 = new RotateTransform(startAngle + sweepAngle, center.X, center.Y);
                // ArcSegment needs the large-arc flag once the sweep passes 180 degrees; a sweep
                // of 270 sets it, 90 does not.
                bool largeArc = sweepAngle > 180;

                var start1 = r1.Transform(start);
                var end1 = r1.Transform(end);
                var start2 = r2.Transform(end);
                var end2 = r2.Transform(start);

                PathGeometry path = new PathGeometry();

                path.FillRule = FillRule.Nonzero;

                // The outline runs from the inner point at the start angle out to the outer
                // circle, along the outer arc Clockwise to the end angle, back inward, then along
                // the inner arc Counterclockwise to the start. These directions follow from
                // positive angles turning clockwise.
                var figure1 = new PathFigure();
                figure1.StartPoint = start1;
                figure1.Segments.Add(new LineSegment(end1, true));
                figure1.Segments.Add(new ArcSegment(start2, new Size(maxRadius, maxRadius), 0, largeArc, SweepDirection.Clockwise, true));
                path.Figures.Add(figure1);

                figure1.Segments.Add(new LineSegment(end2, true));
                figure1.Segments.Add(new ArcSegment(start1, new Size(minRadius, minRadius), 0, largeArc, SweepDirection.Counterclockwise, true));
                path.Figures.Add(figure1);

                dc.DrawGeometry(Brushes.Transparent, p, path);

                foreach (var item in this.extendPoints)
                {
                    // Handles get no rotation, so their squares stay axis-aligned whatever
                    // startAngle is.
                    Geometry g = item.GetDrawGeometry(this.ScaleSize, 0);
                    dc.DrawGeometry(br, this.penPoint, g);
                }

                dc.Close();
            }
        }
        /// <summary>
        /// Uses the same drag rule as the rectangle shape: an end not strictly right of and below
        /// the start becomes start + (1,1).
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

        public override void SetTransform(Vector v, HTPBase pe = null)
        {
            if (pe == null)
            {
                this.center += v;
            }
            else
            {
                double d = 0;
                Point p;
                double d1, d2;
                switch (pe.ExtendType)
                {
                    case PointExtendType.ResizeLeft:
                        p = this.extendPoints[0].P;
                        // The left handle's drag is measured as an angle about the centre. The
                        // first edge moves by d while the last edge stays, because the sweep
                        // shrinks by the same d. Example: start 0, sweep 90 and d = 10 give start
                        // 10 and sweep 80. A change that would push the sweep out of (0, 360) is
                        // dropped.
                        d = GetRotation(center, p, p + v);
                        if (this.sweepAngle - d > 0 && this.sweepAngle - d < 360)
                        {
                             startAngle += d;
                           sweepAngle -= d;
                        }
                        break;
                    case PointExtendType.ResizeRight:
                        p = this.extendPoints[1].P;
                        d = GetRotation(center, p, p + v);
                        // The right handle moves only the last edge, under the same (0, 360)
                        // bound.
                        if (this.sweepAngle + d > 0 && this.sweepAngle + d < 360)
                        {
                            this.sweepAngle += d;
                        }
                        break;
                    case PointExtendType.ResizeTop:
                        p = this.extendPoints[2].P;
                        // The outer radius changes by the change in the handle's distance from the
                        // centre, and only while it stays above minRadius.
                        d1 = (p + v - center).Length - (p - center).Length;
                        if (this.maxRadius + d1 > this.minRadius)
                        {
                            this.maxRadius += d1;
                        }
                        break;
                    case PointExtendType.ResizeBottom:
                        p = this.extendPoints[3].P;
                        d2 = (p + v - center).Length - (p - center).Length;
                        // The inner radius may grow only while it stays below maxRadius.
                        if (this.maxRadius > this.minRadius + d2)
                        {
                            this.minRadius += d2;
                        }
                        break;
                    case PointExtendType.Rotate:
                        p = this.extendPoints[4].P;
                        d = this.GetRotation(center, p, p + v);
                        // Rotating changes startAngle alone, so the sweep and the radii stay the
                        // same.
                        startAngle += d;
                        break;
                }
                this.CreateExtendPoint();
            }
            // Also runs after a move, so the handles follow the new centre.
            this.CreateExtendPoint();
        }

        /// <summary>
        /// 创建图形
        /// </summary>
        private void CreateGeometry()
        {
            // The drag's start point becomes the centre, not a corner. maxRadius is the smaller of
            // the drag's width and height, and minRadius is half of it. Example: start (100,100)
            // and end (180,140) give maxRadius 40 and minRadius 20.
            this.center = drawStart;
            maxRadius= (drawEnd.X - drawStart.X) ;
            if (drawEnd.Y - drawStart.Y < maxRadius)
            {
                maxRadius = (drawEnd.Y - drawStart.Y);
            }
            minRadius = maxRadius / 2;
        }

        /// <summary>
        /// 创建控制点
        /// </summary>
        private void CreateExtendPoint()
        {
            // The order is left, right, outer radius, inner radius, rotate, which gives the
            // indices 0–4 that SetTransform reads.
            this.extendPoints.Clear();
            Point start = center;
            start.X += minRadius;
            Point end = center;
            end.X += maxRadius;

            #region 右侧控制点位置
            // The edge handles sit halfway across the band: with radii 20 and 40 that is 30 from
            // the centre. The rotate handle sits 10 beyond the outer radius.
            Point bandMiddle = center;
            bandMiddle.X = (start.X + end.X) / 2;
            Point rotate = center;
            rotate.X = end.X + 10;
            #endregion

            RotateTransform left_RT = new RotateTransform(startAngle, center.X, center.Y);
            RotateTransform right_RT = new RotateTransform(startAngle + sweepAngle, center.X, center.Y);
            // The radius handles and the rotate handle lie on the middle angle of the sector;
            // start 0 with sweep 90 puts them at 45 degrees.
            RotateTransform point_RT = new RotateTransform(startAngle + sweepAngle / 2, center.X, center.Y);

            var leftPos = left_RT.Transform(bandMiddle);
            var rightPos = right_RT.Transform(bandMiddle);
            var minRadiusPos = point_RT.Transform(start);
            var maxRadiusPos = point_RT.Transform(end);
            var rotatePos = point_RT.Transform(rotate);

            HTPBase pe;
            //"左控制点"
            pe = new HTPRect() { ExtendType = PointExtendType.ResizeLeft };
            pe.P = leftPos;
            extendPoints.Add(pe);

            //"右控制点"
            pe = new HTPRect() { ExtendType = PointExtendType.ResizeRight };
            pe.P = rightPos;
            extendPoints.Add(pe);

            //"最大半径控制点"
            pe = new HTPRect() { ExtendType = PointExtendType.ResizeTop };
            pe.P = maxRadiusPos;
            extendPoints.Add(pe);

            //"最小半径控制点"
            pe = new HTPRect() { ExtendType = PointExtendType.ResizeBottom };
            pe.P = minRadiusPos;
            extendPoints.Add(pe);

            //"旋转控制点"
            pe = new HTPPoint() { ExtendType = PointExtendType.Rotate };
            pe.P = rotatePos;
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
        public double GetRotation(Point A, Point B, Point C)
        {
            double disab_X = B.X - A.X;
            double disab_Y = B.Y - A.Y;

            double disac_X = C.X - A.X;
            double disac_Y = C.Y - A.Y;

            // Converts the atan2 difference to degrees and wraps it into [-180, 180], so 170° to
            // -170° yields +20 rather than -340.
            double degrees = (Math.Atan2(disac_Y, disac_X) - Math.Atan2(disab_Y, disab_X)) * 180.0 / Math.PI;

            if (degrees < -180) degrees += 360;
            if (degrees > 180) degrees -= 360;

            return degrees;
        }
    }
}
