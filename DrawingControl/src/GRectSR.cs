/*
 * Edits a rotatable rectangle stored as two opposite corners in its own unrotated frame, plus a
 * Rotation in radians about their midpoint. CreatePoint sets the corners while drawing.
 * SetTransform moves, rotates or resizes them. Both rebuild the nine handles and rotateCenter
 * through CreateExtendPoint, and Draw renders the rectangle and the handles from that state.
 * Handle positions are canvas positions, turned by GetAfterRotate through the same angle that Draw
 * passes to RotateTransform in degrees, so what is drawn and what is hit-tested line up.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace DrawingControl
{
    public class GRectSR : DrawingBase
    {
        public double Size { get; set; } = 4;
        /// <summary>
        /// Holds either no corners or exactly two, and Draw renders only with two. Points[0] is the
        /// corner that the Top and Left handles change and Points[1] the one the Bottom and Right
        /// handles change, whichever way round they lie on screen.
        /// </summary>
        public List<Point> Points = new List<Point>();
        public GRectSR()
        {
        }
        /// <summary>
        /// Rotation is taken in radians, because Draw converts it to degrees with 180/π.
        /// </summary>
        public GRectSR(Point p1, Point p2, double rotation)
        {
            Points.Add(p1);
            Points.Add(p2);
            this.Rotation = rotation;
            CreateExtendPoint();
        }
        /// <summary>
        /// Must run after any change to Points or Rotation, because SetTransform reads rotateCenter
        /// and the handle list it builds. The order is four corners, four edge midpoints, then the
        /// rotate handle last, and SetTransform relies on finding that handle in the final slot.
        /// </summary>
        private void CreateExtendPoint()
        {
            this.extendPoints.Clear();
            // Handles are rotated about the new midpoint, the centre Draw rotates the rectangle
            // about.
            double x0, x1, x2, y0, y1, y2;
            x0 = Points[0].X; x1 = (Points[0].X + Points[1].X) / 2; x2 = Points[1].X;
            y0 = Points[0].Y; y1 = (Points[0].Y + Points[1].Y) / 2; y2 = Points[1].Y;
            rotateCenter = new Point(x1, y1);

            var pe1 = new HTPRect() { ExtendType = PointExtendType.ResizeTopLeft };
            pe1.P = GetAfterRotate(new Point(x0, y0));
            extendPoints.Add(pe1);

            var pe2 = new HTPRect() { ExtendType = PointExtendType.ResizeTopRight };
            pe2.P = GetAfterRotate(new Point(x2, y0));
            extendPoints.Add(pe2);

            var pe3 = new HTPRect() { ExtendType = PointExtendType.ResizeBottomLeft };
            pe3.P = GetAfterRotate(new Point(x0, y2));
            extendPoints.Add(pe3);

            var pe4 = new HTPRect() { ExtendType = PointExtendType.ResizeBottomRight };
            pe4.P = GetAfterRotate(new Point(x2, y2));
            extendPoints.Add(pe4);

            var pe5 = new HTPRect() { ExtendType = PointExtendType.ResizeLeft };
            pe5.P = GetAfterRotate(new Point(x0, y1));
            extendPoints.Add(pe5);

            var pe6 = new HTPRect() { ExtendType = PointExtendType.ResizeRight };
            pe6.P = GetAfterRotate(new Point(x2, y1));
            extendPoints.Add(pe6);

            var pe7 = new HTPRect() { ExtendType = PointExtendType.ResizeTop };
            pe7.P = GetAfterRotate(new Point(x1, y0));
            extendPoints.Add(pe7);

            var pe8 = new HTPRect() { ExtendType = PointExtendType.ResizeBottom };
            pe8.P = GetAfterRotate(new Point(x1, y2));
            extendPoints.Add(pe8);

            // The rotate handle sits 20 units beyond the Points[0].Y edge at mid-width in the
            // local frame, and its triangle starts from the HTPTriangle.Top base angle.
            var pe9 = new HTPTriangle(HTPTriangle.Top) { ExtendType = PointExtendType.Rotate };
            pe9.P = GetAfterRotate(new Point(x1, y0 - 20));
            extendPoints.Add(pe9);
        }
        /// <summary>
        /// The first call of a stroke finds no points and adds p twice, giving a zero-size
        /// rectangle whose second corner later calls with isChangeLast true then drag. A call made
        /// with points present and isChangeLast false changes nothing.
        /// </summary>
        public override void CreatePoint(Point p, bool isChangeLast = false)
        {
            if (Points.Count > 0 && isChangeLast == true)
            {
                Points[Points.Count - 1] = p;
                CreateExtendPoint();
            }
            else if (Points.Count == 0)
            {
                Points.Add(p);
                Points.Add(p);
                CreateExtendPoint();
            }
        }
        public override void Draw(bool isSelected = false)
        {
            this.IsSelect = isSelected;
            Brush br = isSelected ? this.brushSelected : this.brushNormal;
            Pen p = isSelected ? this.penSelected : this.penNormal;
            if (Points.Count == 2)
            {
                using (DrawingContext dc = this.Visual.RenderOpen())
                {
                    // RotateTransform takes degrees, so a Rotation of π/6 becomes 30. The
                    // transform is popped before the handles are drawn, because their positions
                    // are already rotated.
                    RotateTransform rotateTransform = new RotateTransform(Rotation * 180.0 / Math.PI, rotateCenter.X, rotateCenter.Y);
                    dc.PushTransform(rotateTransform);
                    // Rect accepts its two corners in any order, so the rectangle still draws when
                    // the second corner lies above or left of the first.
                    dc.DrawRectangle(Brushes.Transparent, p, new Rect(Points[0], Points[1]));
                    dc.Pop();

                    foreach (var item in this.extendPoints)
                    {
                        // The handles get the same angle in degrees, so square handles turn with
                        // the rectangle and the triangle adds it to its base angle.
                        Geometry g = item.GetDrawGeometry(this.ScaleSize, Rotation * 180.0 / Math.PI);
                        dc.DrawGeometry(br, penPoint, g);
                    }

                    dc.Close();
                }
            }
        }      
        public override void SetTransform(Vector v, HTPBase pe = null)
        {
            // Moving shifts both corners equally, so the midpoint and Rotation keep their
            // relation.
            if (pe == null) {
                for (int i = 0; i < Points.Count; i++)
                {
                    Points[i] += v;
                }
                CreateExtendPoint();
                return;
            }

            if (pe.ExtendType == PointExtendType.Rotate)
            {
                // The angle is measured from the stored rotate handle about the centre. Example:
                // centre (0,0), handle at (0,-30), v=(30,30) moves it to (30,0); atan2 gives 0
                // minus -π/2, so Rotation grows by π/2.
                var handlePoint = this.extendPoints[extendPoints.Count - 1].P;
                Rotation += this.GetRotation(rotateCenter, handlePoint, handlePoint+v);
                CreateExtendPoint();
                return;
            }
            // Local resize edits unrotated corners, so v is first turned back by -Rotation into the
            // rectangle's own frame.
            double c = Math.Cos(Rotation), s = Math.Sin(Rotation);
            // Example: with Rotation π/2 (c=0, s=1), a canvas drag of (0,10) becomes (10,0) in the
            // rectangle's frame.
            v = new Vector(v.X * c + v.Y * s, v.Y * c - v.X * s);
            Point p0 = Points[0];
            Point p1 = Points[1];
            switch (pe.ExtendType)
            {
                // Each handle changes only the coordinates it sits on: a corner handle changes one
                // X and one Y, and an edge handle changes a single coordinate. Dragging past the
                // opposite side simply swaps order, which Rect absorbs when drawing.
                case PointExtendType.ResizeTopLeft: p0.X += v.X; p0.Y += v.Y; break;
                case PointExtendType.ResizeBottomRight: p1.X += v.X; p1.Y += v.Y; break;
                case PointExtendType.ResizeTopRight: p0.Y += v.Y;            p1.X += v.X; break;
                case PointExtendType.ResizeBottomLeft: p0.X += v.X; p1.Y += v.Y; break;
                case PointExtendType.ResizeLeft: p0.X += v.X; break;
                case PointExtendType.ResizeRight: p1.X += v.X; break;
                case PointExtendType.ResizeTop: p0.Y += v.Y; break;
                case PointExtendType.ResizeBottom: p1.Y += v.Y; break;
            }
            // The midpoint, the rotation centre, moves by d in the own frame; shifting both corners
            // by R(d) - d keeps the sides not dragged in place on the canvas.
            Vector d = ((p0 - Points[0]) + (p1 - Points[1])) / 2;
            // Example: Rotation π/2 and corners (0,0),(20,10); the right edge is dragged by a
            // local (10,0). Then d=(5,0), R(d)=(0,5) and t=(-5,5), giving corners (-5,5),(25,15).
            // The left-edge midpoint is at canvas (10,-5) both before and after.
            Vector t = new Vector(d.X * c - d.Y * s, d.X * s + d.Y * c) - d;
            Points[0] = p0 + t;
            Points[1] = p1 + t;
            CreateExtendPoint();
        }

        /// <summary>
        /// 计算2个向量的夹角
        /// 逆时针为正
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <param name="C"></param>
        /// <returns></returns>
        public double GetRotation(Point A, Point B, Point C)
        {
            // Returns, in radians, the angle from vector AB to vector AC as a difference of two
            // atan2 values, without wrapping, so it lies in (-2π, 2π). With B at 170° and C at
            // -170° it gives -340°, a full turn away from +20°, which leaves the sines and
            // cosines, and so the drawn rectangle, the same.
            double disab_X = B.X - A.X;
            double disab_Y = B.Y - A.Y;

            double disac_X = C.X - A.X;
            double disac_Y = C.Y - A.Y;

            return Math.Atan2(disac_Y, disac_X) - Math.Atan2(disab_Y, disab_X);
        }

        private Point GetAfterRotate(Point p)
        {
            // Expanding the sin(-R) signs gives x' = dx·cosR - dy·sinR and y' = dx·sinR + dy·cosR,
            // which is the turn that RotateTransform applies. Example: R=π/2 and centre (0,0) map
            // (10,0) to (0,10). It reads rotateCenter, so CreateExtendPoint sets that first.
            double resX = (p.X - rotateCenter.X) * Math.Cos(-Rotation) + (p.Y - rotateCenter.Y) * Math.Sin(-Rotation) ;
            double resY = (p.Y - rotateCenter.Y) * Math.Cos(-Rotation) - (p.X - rotateCenter.X) * Math.Sin(-Rotation);
            return new Point (resX + rotateCenter.X , resY + rotateCenter.Y);
        }
    }
}
