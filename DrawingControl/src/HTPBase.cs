/*
 * Defines the drag handles that shapes draw on their outlines. Each handle holds a canvas position
 * P, a Size, an ExtendType that picks its mouse cursor, and a rotation. GetDrawGeometry stores the
 * scale it receives, and for squares and triangles also the rotation, and HitTest then uses those
 * stored values. While Scale is still 0, the hit area shrinks to P itself or to nothing. Hit areas
 * reach twice as far from P as the drawn shapes.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DrawingControl
{
    public abstract class HTPBase
    {
        protected double Scale { get; set; }
        public double Size { get; set; }

        /// <summary>
        /// 控制点默认的角度,
        /// 为了调整不同方位的控制点的坐标方向
        /// </summary>
        protected double BaseRotation { get; set; } = 0;

        /// <summary>
        /// 控制点的旋转角度
        /// </summary>
        private double rotation = 0;
        /// <summary>
        /// 自身的角度
        /// </summary>
        public double Rotation
        {
            // Reads as the base angle plus the last value set, so a Top triangle given 30 reports
            // 75.
            get { return BaseRotation + rotation; }
            set { rotation = value; }
        }
        /// <summary>
        /// 控制点位置
        /// </summary>
        public Point P { get; set; }

        public PointExtendType ExtendType { get; set; }
        /// <summary>
        /// Rotate handles show the Wait cursor, and any ExtendType not listed falls back to Arrow.
        /// </summary>
        public Cursor CursorStyle
        {
            get
            {
                var c = Cursors.Arrow;
                switch (ExtendType)
                {
                    case PointExtendType.Move: c = Cursors.SizeAll; break;
                    case PointExtendType.Rotate: c = Cursors.Wait; break;
                    case PointExtendType.Resize:
                    case PointExtendType.ResizeTopLeft:
                    case PointExtendType.ResizeBottomRight: c = Cursors.SizeNWSE; break;
                    case PointExtendType.ResizeTopRight:
                    case PointExtendType.ResizeBottomLeft: c = Cursors.SizeNESW; break;
                    case PointExtendType.ResizeRight:
                    case PointExtendType.ResizeLeft: c = Cursors.SizeWE; break;
                    case PointExtendType.ResizeTop:
                    case PointExtendType.ResizeBottom: c = Cursors.SizeNS; break;
                }
                return c;
            }
        }
        /// <summary>
        /// rotation is in degrees, the unit RotateTransform takes.
        /// </summary>
        public abstract Geometry GetDrawGeometry(double scale = 1, double rotation = 0);
        public abstract bool HitTest(Point p);
    }

    public class HTPPoint : HTPBase
    {
        public HTPPoint()
        {
            Size = 3;
        }
        /// <summary>
        /// The rotation is stored, but GetDrawGeometry draws a circle that does not use it.
        /// </summary>
        public HTPPoint(Point p, PointExtendType extendType, double rotation)
        {
            Size = 3;
            this.P = p;
            this.ExtendType = extendType;
            this.Rotation = rotation;
        }
        public override Geometry GetDrawGeometry(double scale, double rotation)
        {
            this.Scale = scale;
            // The circle's radius is Size·Scale, so Size 3 at scale 2 gives 6.
            return new EllipseGeometry(P, Size * Scale, Size * Scale);
        }
        public override bool HitTest(Point p)
        {
            bool res = false;
            // The hit radius is 2·Size·Scale, twice the drawn radius.
            if ((P - p).Length < Size * 2 * Scale)
            {
                res = true;
            }
            return res;
        }
    }

    public class HTPRect : HTPBase
    {
        public HTPRect()
        {
            Size = 3;
        }

        public override Geometry GetDrawGeometry(double scale, double rotation)
        {
            this.Scale = scale;
            // Storing the rotation makes HitTest use the angle the square was last drawn at.
            this.Rotation = rotation;

            var topLeft = new Point(P.X - Size * Scale, P.Y - Size * Scale);
            var bottomRight = new Point(P.X + Size * Scale, P.Y + Size * Scale);
            RectangleGeometry g = new RectangleGeometry(new Rect(topLeft, bottomRight));
            RotateTransform rotateTransform = new RotateTransform(Rotation, P.X, P.Y);
            g.Transform = rotateTransform;
            return g;
        }
        public override bool HitTest(Point p)
        {
            bool res = false;
            Point p2 = new Point();
            // The point is turned back by -Rotation about P so the test can be axis-aligned. With
            // Size 3 and scale 1, it accepts points up to 6 from P along each local axis.
            RotateTransform rotateTransform = new RotateTransform(-Rotation, P.X, P.Y);
            rotateTransform.TryTransform(p, out p2);
            if (p2.X >= P.X - Size * 2 * Scale && p2.X <= P.X + Size * 2 * Scale
                 && p2.Y >= P.Y - Size * 2 * Scale && p2.Y <= P.Y + Size * 2 * Scale)
            {
                res = true;
            }
            return res;
        }
    }

    public class HTPTriangle : HTPBase
    {
        /// <summary>
        /// Base angles in degrees for the four sides. The constructor reads them, so changing a
        /// value affects only triangles created afterwards.
        /// </summary>
        public static double Left { get; set; } = -45;
        public static double Right { get; set; } = 135;
        public static double Top { get; set; } = 45;

        public static double Bottom { get; set; } = -135;

        public HTPTriangle(double r)
        {
            this.BaseRotation = r;
            Size = 7;
        }
        public override Geometry GetDrawGeometry(double scale, double rotation)
        {
            this.Scale = scale;
            this.Rotation = rotation;

            PathGeometry path = new PathGeometry();
            PathFigure f = new PathFigure();
            f.IsClosed = true;
            // P is the right-angle corner, with legs of Size·Scale along +X and +Y. Turned by
            // Top's 45 degrees, the body extends straight down from P.
            f.StartPoint = P;

            f.Segments.Add(new LineSegment(new Point(P.X + Size * Scale, P.Y), true));
            f.Segments.Add(new LineSegment(new Point(P.X, P.Y + Size * Scale), true));
            path.Figures.Add(f);

            RotateTransform rotateTransform = new RotateTransform(Rotation, P.X, P.Y);
            path.Transform = rotateTransform;
            return path;
        }

        public override bool HitTest(Point p)
        {
            bool res = false;
            Point p2 = new Point();
            RotateTransform rotateTransform = new RotateTransform(-Rotation, P.X, P.Y);
            rotateTransform.TryTransform(p, out p2);
            // In the unrotated frame, a hit needs non-negative offsets from P that add up to at
            // most 2·Size·Scale: a right triangle with legs twice the drawn ones.
            if (p2.X >= P.X && p2.X <= P.X + Size * 2 * Scale && p2.Y >= P.Y && p2.Y <= P.Y + Size * 2 * Scale && ((p2.X - P.X) + (p2.Y - P.Y) <= Size * 2 * Scale))
            {
                res = true;
            }
            return res;
        }
    }
}
