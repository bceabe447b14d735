/*
 * Static helpers that build new Bitmaps from existing ones with GDI+ drawing: scaling by a factor,
 * and cropping to a rectangle or to a box around a centre point. Invalid input returns null, and
 * drawing errors are reported through Catcher.Show with null returned.
 */
using System;
using System.Drawing;

namespace ThridLibray
{
    class ImageOptSet
    {
        /// <summary>
        /// For example, a 640 by 480 source at rate 0.5 gives 320 by 240; Convert.ToInt32 rounds
        /// halves to even. A size that rounds to 0 makes the Bitmap constructor throw, so the
        /// result is null.
        /// </summary>
        public static Bitmap ZoomIn(Bitmap src, double rate)
        {
            if (src == null || rate <= 0)
            {
                return null;
            }

            int width = Convert.ToInt32(src.Width * rate);
            int height = Convert.ToInt32(src.Height * rate);

            Rectangle SrcRect = new Rectangle(0, 0, src.Width, src.Height);
            Rectangle DstRect = new Rectangle(0, 0, width, height);
            Bitmap bmp = null;
            try
            {
                // Keeps the source pixel format; indexed formats make Graphics.FromImage throw,
                // which disposes the new bitmap and results in null.
                bmp = new Bitmap(width, height, src.PixelFormat);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.Black);
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    g.DrawImage(src, DstRect, SrcRect, GraphicsUnit.Pixel);
                }
                return bmp;
            }
            catch (Exception ex)
            {
                bmp?.Dispose();
                Catcher.Show(ex);
                return null;
            }
        }
        /// <summary>
        /// The rectangle is clipped to the source: for a 100 by 80 source and (90, 10, 30, 30), the
        /// width becomes 10 because 120 exceeds 100, while the height stays 30.
        /// </summary>
        public static Bitmap ReduceDomain(Bitmap src, Rectangle rt)
        {
            if (src == null || rt.IsEmpty)
            {
                return null;
            }

            if (rt.X >= src.Width || rt.Y >= src.Height)
            {
                return null;
            }

            if (rt.X == 0 && rt.Y == 0 && rt.Width >= src.Width && rt.Height >= src.Height)
            {
                // Returns the source itself, not a copy, so disposing the result also disposes the
                // source.
                return src;
            }

            int width = rt.X + rt.Width > src.Width ? src.Width - rt.X : rt.Width;
            int height = rt.Y + rt.Height > src.Height ? src.Height - rt.Y : rt.Height;
            Rectangle SrcRect = new Rectangle(rt.X, rt.Y, width, height);
            Rectangle DstRect = new Rectangle(0, 0, width, height);
            try
            {
                // Uses the default pixel format of the Bitmap constructor, unlike ZoomIn, which
                // keeps the source format.
                Bitmap bmp = new Bitmap(width, height);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    g.DrawImage(src, DstRect, SrcRect, GraphicsUnit.Pixel);
                }
                return bmp;
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
                return null;
            }
        }
        /// <summary>
        /// The box is shrunk so it never starts left of or above 0: with width 200, height 100 and
        /// centre (50, 80), the width becomes 100, the height 100, the left 0 and the top 30; the
        /// right and bottom edges are clipped by the rectangle overload.
        /// </summary>
        public static Bitmap ReduceDomain(Bitmap src, Point center, int width, int height)
        {
            int new_width = center.X > (width >> 1) ? width : center.X << 1;
            int new_height = center.Y > (height >> 1) ? height : center.Y << 1;
            int new_left = center.X - (new_width >> 1);
            int new_top = center.Y - (new_height >> 1);
            return ReduceDomain(src, new Rectangle(new_left, new_top, new_width, new_height));
        }
    }
}
