/*
 * Abstract base for shapes that each draw into their own WPF DrawingVisual: subclasses render by
 * reopening Visual in Draw and pick from the pens and brushes built here. The constructor creates
 * the empty handle list and the visual, then Init builds a red normal pen, a gold selected pen and
 * a transparent point pen. HitTest searches the handles a subclass puts in extendPoints, and the
 * handle it returns is what a caller passes back to SetTransform.
 */
using System.Collections.Generic;

using System.Windows.Media;
using System.Windows;


namespace DrawingControl
{
    public abstract class DrawingBase
    {
        #region Pen&Brush


        // 正常状态
        protected Brush brushNormal;
        protected Pen penNormal;

        // 选中状态
        protected Brush brushSelected;
        protected Pen penSelected;

        // 状态点状态
        protected Pen penPoint;

        #endregion

        #region 属性

        public double Rotation { get; set; }

        protected Point rotateCenter;
        protected List<HTPBase> extendPoints;

        private double scaleSize = 1;
        /// <summary>
        /// The setter rewrites the thickness of all three pens in place. With ScaleSize 2 the
        /// normal and selected pens become 2 and the point pen 12. A subclass that swapped in its
        /// own pen still gets rescaled, since the fields are read at call time.
        /// </summary>
        public double ScaleSize  // 缩放尺寸
        {
            get { return this.scaleSize; }
            set
            {
                this.scaleSize = value;
                this.penNormal.Thickness = 1 * this.ScaleSize;
                this.penSelected.Thickness = 1 * this.ScaleSize;
                this.penPoint.Thickness = 6 * this.ScaleSize;
            }
        }

        public DrawingVisual Visual { get; set; } = null;

        public bool CanSelect { get; set; } = true;

        public bool IsSelect { get; set; } = false;

        public bool CanMove { get; set; } = true;

        #endregion

        #region 构造

        public DrawingBase()
        {
            this.extendPoints = new List<HTPBase>();

            this.Visual = new DrawingVisual();

            this.Init();
        }

        private void Init()
        {
            // 正常状态 红色
            this.brushNormal = Brushes.Red;
            this.penNormal = new Pen(Brushes.Red, 1 * this.ScaleSize);

            // 选中状态 金色
            this.brushSelected = Brushes.Gold;
            this.penSelected = new Pen(Brushes.Gold, 1 * this.ScaleSize);

            // 扩展状态
            this.penPoint = new Pen(Brushes.Transparent, 6);
        }

        #endregion

        #region 命中

        /// <summary>
        /// Returns the first handle in list order whose own test accepts p, or null when none does
        /// or the list is empty, so where handles overlap the one added first wins.
        /// </summary>
        public HTPBase HitTest(Point p)
        {
            HTPBase hTPBase = null;
            foreach (HTPBase item in this.extendPoints)
            {
                if (item.HitTest(p) == true)
                {
                    hTPBase = item;
                    break;
                }
            }
            return hTPBase;
        }

        public abstract void Draw(bool isSelected = false);

        public abstract void SetTransform(Vector v,HTPBase pe = null);

        public abstract void CreatePoint(Point p, bool isChangeLast = false);

        #endregion

    }
}
