/*
 * Finds the lit area of an 8-bit grayscale image. InitialImageData stores the image and must be
 * called before GetTargetRect. GetTargetRect scans the search rect twice: the first pass finds the
 * brightest value, and the second keeps pixels at least half as bright. Among those pixels it
 * keeps the extreme points along the two diagonals as the four corners.
 */
using System.Drawing;
using Nova.Correct.Base;

namespace Nova.Correct.LEDMatch
{
    /// <summary>
    /// 在8位灰度图像中定位点亮的LED区域
    /// </summary>
    public class LedMatcher
    {
        private int _imageWidth;
        private byte[] _imageData;

        /// <param name="nImageWidth">图像的宽度</param>
        /// <param name="nImageHeight">图像的长度</param>
        public LedMatcher(int nImageWidth, int nImageHeight)
        {
            _imageWidth = nImageWidth;
        }

        /// <summary>
        /// 载入图像数据
        /// </summary>
        /// <param name="imageData">8位灰度图像，逐行存放，共宽×长个像素</param>
        public void InitialImageData(byte[] imageData)
        {
            _imageData = imageData;
        }

        /// <summary>
        /// 在搜索区域内获取点亮区域的四个角点，不低于区域内最亮像素一半的像素视为点亮
        /// </summary>
        /// <param name="searchRect">搜索区域，边界包含在内</param>
        /// <param name="targetPoint">点亮区域的四个角点，依次为左上、右上、右下、左下</param>
        /// <returns>区域内有点亮的像素返回true；否则返回false，targetPoint不变</returns>
        public bool GetTargetRect(Rect searchRect, ref Point[] targetPoint)
        {
            int maxValue = 0;
            for (int y = searchRect.top; y <= searchRect.bottom; y++)
            {
                for (int x = searchRect.left; x <= searchRect.right; x++)
                {
                    if (_imageData[y * _imageWidth + x] > maxValue)
                    {
                        maxValue = _imageData[y * _imageWidth + x];
                    }
                }
            }

            // When the whole search area is dark, the method returns false before any corners are
            // built, and targetPoint stays as passed in.
            if (maxValue == 0)
            {
                return false;
            }

            Point[] corners = null;
            for (int y = searchRect.top; y <= searchRect.bottom; y++)
            {
                for (int x = searchRect.left; x <= searchRect.right; x++)
                {
                    // Doubling the pixel avoids integer division: with maxValue 255, a pixel of
                    // 127 gives 254 < 255 and is skipped, while 128 is kept.
                    if (2 * _imageData[y * _imageWidth + x] < maxValue)
                    {
                        continue;
                    }

                    Point point = new Point(x, y);
                    if (corners == null)
                    {
                        // The first lit pixel seeds all four corners, so a single lit pixel yields
                        // four equal points.
                        corners = new Point[] { point, point, point, point };
                    }
                    // Top-left minimises x+y, top-right maximises x−y, bottom-right maximises x+y
                    // and bottom-left minimises x−y. The comparisons are strict, so on a tie the
                    // pixel found first in row-major order is kept.
                    if (x + y < corners[0].X + corners[0].Y)
                    {
                        corners[0] = point;
                    }
                    if (x - y > corners[1].X - corners[1].Y)
                    {
                        corners[1] = point;
                    }
                    if (x + y > corners[2].X + corners[2].Y)
                    {
                        corners[2] = point;
                    }
                    if (x - y < corners[3].X - corners[3].Y)
                    {
                        corners[3] = point;
                    }
                }
            }

            targetPoint = corners;
            return true;
        }
    }
}
