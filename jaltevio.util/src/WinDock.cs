/*
 * Builds GDI+ Region shapes: the area of a bitmap's pixels that differ from a given color, right
 * triangles with the right angle at a chosen corner, and a plain rectangle. The triangle and
 * rectangle methods build a GraphicsPath, wrap it in a Region and dispose the path, leaving the
 * Region for the caller to dispose. TrigonDir picks the triangle corner.
 */
using System.Drawing;

namespace jaltevio.util {
    public class WinDock {
        public WinDock() { }
        /// <summary>
        /// 图片透明处理，Windows窗体处理,图片外的地方透明
        /// </summary>
        /// <param name="Picture">图片</param>
        /// <param name="TransparentColor">透明背景色</param>
        public Region BmpRgn(Bitmap Picture, Color TransparentColor) {
            int Width = Picture.Width;
            int Height = Picture.Height;
            Region Result = new Region();
            Result.MakeEmpty();
            // True at the start of each row and after each transparent pixel, so the next opaque
            // pixel opens a new run.
            bool IsStart;

            Rectangle R = new Rectangle();
            R.Height = 1;
            int X = 0;
            int Y = 0;
            for (Y = 0; Y < Height; Y++) {
                IsStart = true;
                // X goes one past the last column, and that position counts as transparent, so a
                // run touching the right edge is still closed. Example: pixels T O O T open a run
                // at X = 1, and at X = 3 it adds the rectangle (1, y, 2, 1).
                for (X = 0; X <= Width; X++) {
                    // Color == compares known-color and name state as well as ARGB, and GetPixel
                    // returns unnamed colors, so a predefined named TransparentColor matches no
                    // pixel even when its ARGB is equal.
                    Color Pixel = X < Width ? Picture.GetPixel(X, Y) : TransparentColor;
                    if (Pixel == TransparentColor)  // Alpha pixel, or past the last pixel (ends a run that reaches the edge)
                    {
                        if (!IsStart) {
                            R.Width = X - R.X;
                            Result.Union(R);
                        }
                    }
                    else  // Opaque pixel
                    {
                        if (IsStart) {
                            R.X = X;
                            R.Y = Y;
                        }
                    }

                    IsStart = Pixel == TransparentColor;
                }
            }

            return (Result);
        }
        /// <summary>
        /// 透明三角形方向
        /// </summary>
        public Region Trigon(TrigonDir type, int x, int y) {
            // The open polyline is filled as a closed triangle spanning x across and y down, with
            // the right angle at the named corner; for example, RightTop uses (0,0), (x,0), (x,y),
            // so the right angle is at (x,0).
            System.Drawing.Drawing2D.GraphicsPath m_p = new System.Drawing.Drawing2D.GraphicsPath();
            Point[] pa = null;
            if (type == TrigonDir.LeftTop)
                pa = new Point[] { new Point(0, 0), new Point(0, y), new Point(x, 0) };
            else if (type == TrigonDir.RightTop)
                pa = new Point[] { new Point(0, 0), new Point(x, 0), new Point(x, y) };
            else if (type == TrigonDir.RightBottom)
                pa = new Point[] { new Point(x, 0), new Point(x, y), new Point(0, y) };
            else if (type == TrigonDir.LeftBottom)
                pa = new Point[] { new Point(0, y), new Point(x, y), new Point(0, 0) };
            m_p.AddLines(pa);
            Region region = new Region(m_p);
            m_p.Dispose();
            return region;
        }
        /// <summary>
        /// 把长方体切出直角等腰三角形
        /// </summary>
        public Region Trigon(TrigonDir type, int len) {
            // Equal legs give an isosceles right triangle with sides len.
            return Trigon(type, len, len);
        }
        /// <summary>
        /// 变为长方形，透明无作用
        /// </summary>
        public Region Rectangle(Size s) {
            // Covers the whole box from (0,0) to (Width, Height), so nothing is cut away.
            int x = s.Width;
            int y = s.Height;
            System.Drawing.Drawing2D.GraphicsPath m_p = new System.Drawing.Drawing2D.GraphicsPath();
            Point[] pa = new Point[] { new Point(0, 0), new Point(0, y), new Point(x, y), new Point(x, 0) };
            m_p.AddLines(pa);
            Region region = new Region(m_p);
            m_p.Dispose();
            return region;
        }
    }
    /// <summary>
    /// WIN窗口可泊靠类型
    /// </summary>
    public enum DockType {
        /// <summary>
        /// 左上角
        /// </summary>
        LeftTop = 1,
        /// <summary>
        /// 右上角
        /// </summary>
        RightTop = 2,
        /// <summary>
        /// 左侧边
        /// </summary>
        Left = 3,
        /// <summary>
        /// 右测边
        /// </summary>
        Right = 4,
        /// <summary>
        /// 上侧边
        /// </summary>
        Top = 5,
        /// <summary>
        /// 不泊靠，自由按拖动
        /// </summary>
        Other = 99
    }
    /// <summary>
    /// 绘制三角形所用的类别
    /// </summary>
    public enum TrigonDir {
        /// <summary>
        /// 左上角
        /// </summary>
        LeftTop = 1,
        /// <summary>
        /// 右上角
        /// </summary>
        RightTop = 2,
        /// <summary>
        /// 右下角
        /// </summary>
        RightBottom = 3,
        /// <summary>
        /// 左下角
        /// </summary>
        LeftBottom = 4
    }
}
