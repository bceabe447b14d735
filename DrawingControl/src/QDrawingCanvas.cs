/*
 * A WPF Canvas that renders its own ordered stack of Visual layers rather than ordinary child
 * elements. The stack has three bands: background visuals first, then middle drawing visuals, then
 * top floating visuals, with backCount and topCount marking where the bands meet in lstVisual. The
 * add and remove methods keep that list, the visual tree and the logical tree in step, and the
 * overridden child accessors expose the list so later entries draw over earlier ones. A
 * translate-then-scale RenderTransform gives pan and zoom, with currentScale mirroring the scale
 * factor. The hit-test methods accept only middle-band DrawingVisuals, and most of them report
 * through the shared hits list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DrawingControl
{
    public class QDrawingCanvas : Canvas
    {
        //视口变换=平移+缩放（以Canvas本身为坐标系，而非以图像为坐标系）
        ScaleTransform st;
        /// <summary>
        /// Holds the pan offset in unscaled units. The group applies this translation before the
        /// scale, so the on-screen shift is tt multiplied by currentScale.
        /// </summary>
        TranslateTransform tt;
        /// <summary>
        /// Image size in pixels. A zero value means no image size is known, and Resize then falls
        /// back to the view size.
        /// </summary>
        public double imgWidth, imgHeight;
        DrawingVisual imgVisual;    //图像层

        /// <summary>
        /// WPF enumerates children through this count and GetVisualChild, so only the visuals in
        /// lstVisual are rendered and hit-tested, in list order.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return lstVisual.Count; }
        }
        //保存当前添加到Canvas中的Visual，一个Visual(layer)包括多个Drawing
        List<Visual> lstVisual = new List<Visual>(); //记录组织顺序
        /// <summary>
        /// lstVisual[0..backCount) is the background band and the last topCount entries are the top
        /// band; everything between them is the middle band.
        /// </summary>
        int backCount = 0;                       //记录作为背景的Visual数目
        int topCount = 0;                        //记录浮动层的Visual数目
        /// <summary>
        /// Kept equal to st.ScaleX and st.ScaleY by every method that changes the scale.
        /// </summary>
        double currentScale = 1;//当前图像坐标系的缩放比例(view/image)
        /// <summary>
        /// Shared result list. Each Find call clears it first, so callers read Hits only after the
        /// Find call they care about.
        /// </summary>
        List<DrawingVisual> hits = new List<DrawingVisual>();  //存储命中Visual
        /// <summary>
        /// Written by IsHitTestCallback during IsHitVisual.
        /// </summary>
        bool isHit = false;
        //构造Canvas，设置Visual组，增加Pan、Zoom等变换
        public QDrawingCanvas()
            : base()
        {
            InitTransform();
        }
        //返回Canvas子元素
        protected override Visual GetVisualChild(int index)
        {
            return lstVisual[index];
        }
        //顶层添加Visual
        public void AddVisualTop(Visual visual)
        {
            // Duplicates are ignored, so a visual is never counted twice in topCount.
            if (lstVisual.Contains(visual))
                return;
            topCount++;
            lstVisual.Add(visual);
            this.AddVisualChild(visual);
            this.AddLogicalChild(visual);
        }
        //背景层添加Visual
        public void AddVisualBack(Visual visual)
        {
            if (lstVisual.Contains(visual))
                return;
            //去除所有Visual
            foreach (Visual v in lstVisual)
            {
                this.RemoveVisualChild(v);
                this.RemoveLogicalChild(v);
            }
            // The new background goes just after the existing backgrounds, so it lies above older
            // backgrounds but below all other bands; for example, [img, a, b] with backCount 1
            // becomes [img, new, a, b].
            lstVisual.Insert(backCount, visual);
            //添加
            foreach (Visual v in lstVisual)
            {
                this.AddVisualChild(v);
                this.AddLogicalChild(v);
            }
            backCount++;
        }
        //在底层和顶层之间添加Visual
        public void AddVisual(Visual visual)
        {
            if (lstVisual.Contains(visual))
                return;
            if (topCount > 0)
            {
                //去除所有Visual
                foreach (Visual v in lstVisual)
                {
                    this.RemoveVisualChild(v);
                    this.RemoveLogicalChild(v);
                }
                // Inserting at Count - topCount places the visual just below the top band; for
                // example, [bg, m1, t1, t2] with topCount 2 inserts at index 2, giving [bg, m1,
                // new, t1, t2].
                lstVisual.Insert(lstVisual.Count - topCount, visual);
                //添加
                foreach (Visual v in lstVisual)
                {
                    this.AddVisualChild(v);
                    this.AddLogicalChild(v);
                }
            }
            else
            {
                // With no top band, appending is the same as inserting at the end, so no
                // re-attachment is needed.
                lstVisual.Add(visual);
                this.AddVisualChild(visual);
                this.AddLogicalChild(visual);
            }
        }
        //移除Visual
        public void RemoveVisual(Visual visual)
        {
            //移除引用
            int index = lstVisual.IndexOf(visual);
            // The band is judged from the index before removal, and the matching counter is
            // decremented so the band boundaries stay correct.
            if (index > -1 && index < backCount)
            {
                backCount--;
            }
            else if (index > -1 && index >= lstVisual.Count - topCount)
            {
                topCount--;
            }
            lstVisual.Remove(visual);
            this.RemoveVisualChild(visual);
            this.RemoveLogicalChild(visual);
        }

        //移除非背景层Geometry
        public void ClearGeometry()
        {
            // Index backCount always holds the first non-background visual. Removing it shifts the
            // next one down, and once the removals reach the top band, RemoveVisual decrements
            // topCount.
            while (lstVisual.Count > backCount)
            {
                RemoveVisual(lstVisual[backCount]);
            }
        }
        //移除所有Visual
        public void ClearAll()
        {
            while (lstVisual.Count > 0)
            {
                RemoveVisual(lstVisual[0]);
            }
        }
        //当前缩放尺度(图像:显示)
        public double ScaleSize
        {
            get
            {
                // Image units per view unit; for example, currentScale 0.5 gives 2.
                return 1.0 / currentScale;
            }
        }
        private void InitTransform()
        {
            st = new ScaleTransform();
            tt = new TranslateTransform();
            TransformGroup tg = new TransformGroup();
            // Translating first means tt is expressed in image units, which is why ViewPortMove
            // divides by the scale.
            tg.Children.Add(tt);     //先平移后缩放
            tg.Children.Add(st);
            RenderTransform = tg;
        }
        //变换初始化
        private void ResetTransform()
        {
            tt.X = 0;
            tt.Y = 0;
            currentScale = 1;
            st.ScaleX = currentScale;
            st.ScaleY = currentScale;

            // Scaling is about the canvas origin; the zoom methods compensate for this through tt.
            st.CenterX = 0;
            st.CenterY = 0;
        }
        //根据宽度高度重置变换矩阵
        public void Resize(double width, double height)
        {
            // Fits the image into width x height, keeping its aspect ratio, and centres it along
            // the axis with spare room. Example: a 2000x1000 image in an 800x600 view gives rx 2.5
            // and ry about 1.67, so the scale is 0.4. The image then shows as 800x400 with
            // offset.Y (600-400)/2 = 100, which ViewPortMove stores as tt.Y 250.
            ResetTransform();
            // With no image size, the view size is used, so the scale stays 1 and the offset is 0.
            if (imgWidth == 0.0 || imgHeight == 0.0)
            {
                imgWidth = width;
                imgHeight = height;
            }
            //image/view缩放尺度
            var rx = imgWidth / width;
            var ry = imgHeight / height;
            if (rx > ry)  //Y方向有留白
            {
                currentScale = 1.0 / rx;
                st.ScaleX = currentScale;
                st.ScaleY = currentScale;

                Vector offset = new System.Windows.Vector();
                offset.Y = (height - imgHeight / rx) / 2.0;
                ViewPortMove(offset);
            }
            else       //X方向有留白
            {
                currentScale = 1.0 / ry;
                st.ScaleX = currentScale;
                st.ScaleY = currentScale;

                Vector offset = new System.Windows.Vector();
                offset.X = (width - imgWidth / ry) / 2.0;
                ViewPortMove(offset);
            }
        }
        //定位到矩形区域(显示坐标系中的矩形区域)
        public void LocateArea(Point topLeft, Point bottomRight, double width, double height)
        {
            // Fits the canvas-space rectangle into width x height using the larger ratio and puts
            // topLeft at the view origin. After the reset it returns with an identity view if
            // either corner is exactly (0,0) or the view size is zero.
            ResetTransform();
            if (topLeft.X == 0 && topLeft.Y == 0 || bottomRight.X == 0 && bottomRight.Y == 0 || width == 0 || height == 0)
                return;
            //image/view缩放尺度
            var dx = bottomRight.X - topLeft.X;
            var dy = bottomRight.Y - topLeft.Y;
            var rx = dx / width;
            var ry = dy / height;
            if (rx > ry)  //Y方向有留白
            {
                currentScale = 1.0 / rx;
                st.ScaleX = currentScale;
                st.ScaleY = currentScale;

                Vector offset = new System.Windows.Vector();
                // Both branches compute the same offset and differ only in the ratio chosen.
                // ViewPortMove divides by currentScale, so tt becomes -topLeft; for example,
                // topLeft (100,50) and a 400x200 area in an 800x600 view give scale 2, and
                // (100,50) lands at view (0,0).
                offset.X = -topLeft.X * currentScale;
                offset.Y = -topLeft.Y * currentScale;
                ViewPortMove(offset);
            }
            else       //X方向有留白
            {
                currentScale = 1.0 / ry;
                st.ScaleX = currentScale;
                st.ScaleY = currentScale;

                Vector offset = new System.Windows.Vector();
                offset.X = -topLeft.X * currentScale;
                offset.Y = -topLeft.Y * currentScale;
                ViewPortMove(offset);
            }
        }
        //放大图像
        public void ZoomIn(Point center)
        {
            // Keeps the canvas-space point center at the same screen position. Screen position is
            // (p + tt) * scale, and after tt/1.1 + (center/1.1 - center) with scale*1.1 the value
            // at p = center is unchanged. Example: scale 1, tt 0 and center (110,0) give tt.X -10,
            // so (110-10)*1.1 = 110.
            Point scaledCenter = new Point(center.X / 1.1, center.Y / 1.1);
            currentScale *= 1.1;
            st.ScaleX = currentScale;
            st.ScaleY = currentScale;
            //比例缩放，当前图像坐标不跑偏
            tt.X /= 1.1; tt.Y /= 1.1;
            Vector offset = scaledCenter - center;
            tt.X += offset.X; tt.Y += offset.Y;
        }
        //缩小图像
        public void ZoomOut(Point center)
        {
            // The inverse of ZoomIn: the scale is divided by 1.1 and tt becomes tt*1.1 +
            // (center*1.1 - center), so center again keeps its screen position.
            Point scaledCenter = new Point(center.X * 1.1, center.Y * 1.1);
            currentScale /= 1.1;
            st.ScaleX = currentScale;
            st.ScaleY = currentScale;

            tt.X *= 1.1; tt.Y *= 1.1;
            Vector offset = scaledCenter - center;
            tt.X += offset.X; tt.Y += offset.Y;
        }
        //视口移动
        public void ViewPortMove(Vector offset)
        {
            //tt保存的是未缩放的坐标（除以缩放）
            tt.X += offset.X / currentScale;
            tt.Y += offset.Y / currentScale;
        }
        //获取命中点的Visual
        public List<DrawingVisual> Hits
        {
            get { return hits; }
        }
        //判断是否不是顶层或背景层的Visual
        public bool HitNotTopAndBack(DrawingVisual hit)
        {
            // A visual not in the list has index -1, which is below backCount, so it returns
            // false.
            bool isMiddle = false;
            int index = lstVisual.IndexOf(hit);
            if (index >= backCount && index < lstVisual.Count - topCount)
            {
                isMiddle = true;
            }
            return isMiddle;
        }
        //判断该点是否在Visual上，命中区域为1X1
        public bool IsHitVisual(Point point)
        {
            //清除鼠标在上个对象时的选中
            hits.Clear();
            isHit = false;

            EllipseGeometry geo = new EllipseGeometry(point, 1, 1);
            GeometryHitTestParameters param = new GeometryHitTestParameters(geo);
            HitTestResultCallback callback = new HitTestResultCallback(IsHitTestCallback);
            VisualTreeHelper.HitTest(this, null, callback, param);
            return isHit;
        }
        private HitTestResultBehavior IsHitTestCallback(HitTestResult result)
        {
            DrawingVisual visual = result.VisualHit as DrawingVisual;
            // The hit test runs with GeometryHitTestParameters, so every result it delivers is a
            // GeometryHitTestResult.
            GeometryHitTestResult geohitResult = (GeometryHitTestResult)result;
            if (visual != null && HitNotTopAndBack(visual)
                && (geohitResult.IntersectionDetail == IntersectionDetail.Intersects
                || geohitResult.IntersectionDetail == IntersectionDetail.FullyContains))
            {
                isHit = true;
                // Stopping at the first match means the else branch never overwrites a true
                // result.
                return HitTestResultBehavior.Stop;
            }
            else
            {
                isHit = false; return HitTestResultBehavior.Continue;
            }
        }
        //找到命中的Visual，保存到List中，命中区域为1X1
        public void FindHitVisual(Point point)
        {
            // WPF reports hits from the topmost visual downward, and the callback stops at the
            // first accepted one, so hits ends with at most one visual: the topmost middle-band
            // visual under the point.
            hits.Clear();
            EllipseGeometry geo = new EllipseGeometry(point, 1, 1);
            GeometryHitTestParameters param = new GeometryHitTestParameters(geo);
            HitTestResultCallback callback = new HitTestResultCallback(HitTestOneCallback);
            VisualTreeHelper.HitTest(this, null, callback, param);
        }
        //命中图元的回调接口，接受HitTest返回的结果
        private HitTestResultBehavior HitTestOneCallback(HitTestResult result)
        {
            DrawingVisual visual = result.VisualHit as DrawingVisual;
            GeometryHitTestResult geohitResult = (GeometryHitTestResult)result;
            if (visual != null && HitNotTopAndBack(visual)
                && (geohitResult.IntersectionDetail == IntersectionDetail.Intersects
                || geohitResult.IntersectionDetail == IntersectionDetail.FullyContains))
            {
                hits.Add(visual);
                return HitTestResultBehavior.Stop;
            }
            else return HitTestResultBehavior.Continue;
        }
        //找到矩形区域内或与之相交的Visual
        public void FindHitVisuals(Rect rect)
        {
            hits.Clear();
            RectangleGeometry geo = new RectangleGeometry(rect);
            GeometryHitTestParameters param = new GeometryHitTestParameters(geo);
            HitTestResultCallback callback = new HitTestResultCallback(HitTestCallback);
            VisualTreeHelper.HitTest(this, null, callback, param);
        }
        //命中图元的回调接口，接受HitTest返回的结果
        private HitTestResultBehavior HitTestCallback(HitTestResult result)
        {
            DrawingVisual visual = result.VisualHit as DrawingVisual;
            GeometryHitTestResult geohitResult = (GeometryHitTestResult)result;
            // FullyInside accepts visuals lying wholly within the rectangle, while Intersects
            // accepts those crossing its edge. Returning Continue collects every match.
            if (visual != null && HitNotTopAndBack(visual)
                && (geohitResult.IntersectionDetail == IntersectionDetail.Intersects
                || geohitResult.IntersectionDetail == IntersectionDetail.FullyInside))
            {
                hits.Add(visual);
            }
            return HitTestResultBehavior.Continue;  //继续查找
        }
        //找到命中的Visual，保存到List中
        public void FindHitVisualEx(Point point)
        {
            hits.Clear();
            // Tests each middle-band visual directly, from the top of the band down, so hits holds
            // all visuals under the point with the topmost first.
            for (int i = lstVisual.Count - topCount - 1; i >= backCount; i--)
            {
                HitTestResult result = (lstVisual[i] as DrawingVisual).HitTest(point);
                if (result != null)
                {
                    hits.Add(lstVisual[i] as DrawingVisual);
                }    
            }
        }
        //命中图元的回调接口
        private HitTestResultBehavior HitTestCallbackEx(HitTestResult result)
        {
            DrawingVisual visual = result.VisualHit as DrawingVisual;
            GeometryHitTestResult geohitResult = (GeometryHitTestResult)result;
            if (lstVisual.Contains(visual)
                && geohitResult.IntersectionDetail == IntersectionDetail.FullyInside)
            {
                hits.Add(visual);
            }
            return HitTestResultBehavior.Continue;//继续查找
        }
        //找到矩形区域内的Visual，保存到List中
        public void FindHitVisualsEx(Rect rect)
        {
            // Runs the rectangle test on each middle-band visual separately, reusing
            // HitTestCallback, so results are added in band order from bottom to top.
            hits.Clear();
            RectangleGeometry geo = new RectangleGeometry(rect);
            GeometryHitTestParameters param = new GeometryHitTestParameters(geo);
            HitTestResultCallback callback = new HitTestResultCallback(HitTestCallback);
            for (int i = backCount; i < lstVisual.Count - topCount; i++)
            {
                (lstVisual[i] as DrawingVisual).HitTest(null, callback, param);
            }
        }
        //绘图层：显示图像
        public void DrawImageBack(BitmapImage img, double opacity = 1.0)
        {
            // The image visual is created and added to the background band only once; later calls
            // redraw into the same visual.
            if (imgVisual == null)
            {
                imgVisual = new DrawingVisual();
                AddVisualBack(imgVisual);
            }
            using (DrawingContext dc = imgVisual.RenderOpen())
            {
                dc.PushOpacity(opacity);
                // The destination rectangle is sized in pixels, so one canvas unit equals one
                // image pixel, which matches the imgWidth and imgHeight that Resize uses.
                dc.DrawImage(img, new Rect(new Point(0, 0), new Size(img.PixelWidth, img.PixelHeight)));
                dc.Close();
            }
            imgWidth = img.PixelWidth;
            imgHeight = img.PixelHeight;
            Resize(ActualWidth, ActualHeight);
        }
        public void RemoveImageBack()
        {
            // Clearing the field makes the next DrawImageBack create and add a fresh background
            // visual.
            RemoveVisual(imgVisual);
            imgVisual = null;
        }
    }
}
