/*
 * Rates how saturated one color channel of an LED screen image is and measures how many pixels per
 * LED are lit above a brightness threshold (the imaging area). The image buffer holds three ushort
 * channel values per pixel, and the channel is picked by the LEDColorType value.
 * AnalyzeSaturabilityAndControlImagingArea drives the flow: AnalyzeSaturability turns four corner
 * points into a rectangle, extracts that channel, sorts it, averages the brightest pixels and adds
 * an overexposure bonus. If the result is above the maximum it retries with a secondary color,
 * then ControlImagingArea counts pixels above a fraction of that mean. The only state shared
 * between calls is the min/max limits and _actuallyColor, which both analysis methods overwrite.
 * LocateRegion is a separate step that produces the corner points the other methods take as input.
 */
using System;
using System.Collections.Generic;
using Nova.Correct.LEDMatch;
using System.Drawing;
using Nova.Correct.Base;

namespace Nova.Correct.Saturability
{
    /// <summary>
    /// Holds the saturation limits and the last analysed color. Each method otherwise works only on
    /// its arguments, so one instance can be reused across images as long as callers don't share it
    /// between threads.
    /// </summary>
    public class SaturabilityAndImagingArea
    {
        #region 饱和度算法相关
        /// <summary>
        /// Read by the top-level method as a lower limit minus 10, so with the default 30 any
        /// percentage of 20 or below is reported as too low.
        /// </summary>
        private double _minSaturabilityPercentage = 30.0; //饱和度比例下限
        /// <summary>
        /// A percentage above this limit makes the top-level method switch to the secondary color.
        /// Values above 100 are possible because the overexposure bonus is added on top of the mean
        /// ratio.
        /// </summary>
        private double _maxSaturabilityPercentage = 100.0;//饱和度比例上限
        private int _imagingArea = 35;//成像面积比例下限,计算方法为单通道有效LED个数/总的通道有效LED个数
        /// <summary>
        /// Overwritten by every AnalyzeSaturability call and by each ControlImagingArea call that
        /// passes its color check. After a top-level call it holds whichever color was analysed
        /// last.
        /// </summary>
        private LEDColorType _actuallyColor;//当前计算的颜色
        #region 参数访问器
        public double MinSaturabilityPercentage
        {
            get { return _minSaturabilityPercentage; }
            set { _minSaturabilityPercentage = value; }
        }

        public double MaxSaturabilityPercentage
        {
            get { return _maxSaturabilityPercentage; }
            set { _maxSaturabilityPercentage = value; }
        }

        public LEDColorType ActuallyColor
        {
            get { return _actuallyColor; }
            set { _actuallyColor = value; }
        }

        public int ImagingArea
        {
            get { return _imagingArea; }
            set { _imagingArea = value; }
        }
        #endregion

        #region 饱和度算法外部开放函数

        /// <param name="saturabilityPercentage1">前一个饱和度百分比</param>
        /// <param name="saturabilityPercentage2">后一个饱和度百分比</param>
        /// <returns>当后一个相对于前一个产生了大于50%的变化，返回true；否则返回false</returns>
        public bool ContrastSaturabilityPercentage(int saturabilityPercentage1, int saturabilityPercentage2)
        {
            // Both branches divide by the first value, so the change is measured relative to the
            // earlier reading. For example, 40→10 gives 30/40 = 0.75 (true), while 40→60 gives
            // 20/40 = 0.5 (false, because the test is strictly greater). A first value of 0 gives
            // infinity (true), or NaN when both are 0 (false).
            double result = 0;

            if (saturabilityPercentage1 > saturabilityPercentage2)
            {
                result = (double)(saturabilityPercentage1 - saturabilityPercentage2) / saturabilityPercentage1;
            }
            else
            {
                result = (double)(saturabilityPercentage2 - saturabilityPercentage1) / saturabilityPercentage1;
            }

            if (result > 0.5)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 根据设备行间隔获取一个推测的饱和度百分比总值
        /// </summary>
        /// <param name="targetPoint">Point数组，LED矩形选取的四个边界点</param>
        /// <param name="LEDInterval">设备行间隔</param>
        /// <param name="imagingArea">成像面积行数/列数,考虑到成像面积只能是int，所以传入时可能需要乘以LEDTotal / LEDInterval，即乘以多倍。具体的计算公式为 单倍</param>
        /// <param name="LEDTotal">设备总共的LED行数/列数</param>
        /// <param name="saturabilityPercentageInterval">预设置的与LED行间隔成线性比例存储的饱和度比例单值</param>
        /// <returns>将获取与设备行间隔所对应的饱和度比例，与传入参数saturabilityPercentageInterval有关</returns>
        public int IntervalSpeculateTotalSaturabilityPercentage(Point[] targetPoint, int LEDInterval, int imagingArea, int LEDTotal, int saturabilityPercentageInterval)
        {
            Rect targetRect;
            // Uses the corner-to-rectangle conversion shared with the other methods, so the corner
            // order must match Point2Rect.
            Point2Rect(targetPoint, out targetRect);

            // Width times height without the +1 used by GetRegionPixel, so this area is slightly
            // smaller than the number of pixels actually extracted.
            int region = (targetRect.bottom - targetRect.top) * (targetRect.right - targetRect.left);

            // Integer math, multiplying before dividing. For example, 35 * 64 / 8 = 280. A zero
            // LEDInterval throws DivideByZeroException.
            imagingArea = imagingArea * LEDTotal / LEDInterval;

            // Example: 280 over a 10x10 region gives 2.8. A zero-area region gives infinity or
            // NaN, and both fall through to the cap of 3 below.
            double imagingAreaMultiple = (double)imagingArea / region;

            double multiple = 0;

            // Clamps the factor to the range [1, 3]. With 2.8 and an interval value of 20 the
            // result is (int)56.0 = 56. A ratio of 0.028 gives exactly the interval value.
            if (imagingAreaMultiple <= 1)
            {
                multiple = 1;
            }
            else if (imagingAreaMultiple <= 3)
            {
                multiple = imagingAreaMultiple;
            }
            else
            {
                multiple = 3;
            }

            return (int)(multiple * saturabilityPercentageInterval);
        }
        /// <summary>
        /// 由Green饱和度百分比得到Red饱和度百分比
        /// </summary>
        /// <param name="saturabilityPercentageG">Green饱和度百分比值</param>
        /// <returns>Red饱和度百分比值</returns>
        public int GreenToRedSaturabilityPercentage(int saturabilityPercentageG)
        {
            // Fixed ratio with truncation. For example, Green 55 gives (int)22.0 = 22.
            return (int)(0.4 * saturabilityPercentageG);
        }
        /// <summary>
        /// 由Green饱和度百分比得到Blue饱和度百分比
        /// </summary>
        /// <param name="saturabilityPercentageG">Green饱和度百分比值</param>
        /// <returns>Blue饱和度百分比值</returns>
        public int GreenToBlueSaturabilityPercentage(int saturabilityPercentageG)
        {
            // Fixed ratio with truncation. For example, Green 55 gives (int)46.75 = 46.
            return (int)(0.85 * saturabilityPercentageG);
        }
        /// <summary>
        /// 饱和度算法的顶层接口
        /// </summary>
        ///<param name="nImageWidth">图像的宽度</param>
        /// <param name="nImageHeight">图像的长度</param>
        /// <param name="mLED">竖直方向上的LED个数</param>
        /// <param name="nLED">水平方向上的LED个数</param>
        /// <param name="multiple">饱和度和成像面积对mLED、nLED指定的倍数</param>
        /// <param name="currentColor">三种颜色值之一</param>
        /// <param name="imageDataBuffer">当前视场ushort[x[i],y[i],c[i]]三维数组，x[i]代表x方向上的值，y[i]代表a方向上的值，c[i]颜色通道值,当饱和度计算需要区域饱和度时使用</param>
        /// <param name="targetPoint">当前视场LED矩形区域的四个角点</param>
        /// <param name="threshold">阈值化算法的参数</param>
        /// <param name="maxGrayScale">图像中最大灰度值</param>
        /// <param name="saturabilityPercentage">饱和度百分比</param>
        /// <param name="imagingArea">成像面积,具体算法为单通道有效的行数/列数</param>
        /// <returns>饱和度过低返回ASCIA_LOW，两种颜色均过高返回ASCIA_HIGH，否则返回ASCIA_SUCCESS，此时饱和度与成像面积具有有效性</returns>
        public ASCIAType AnalyzeSaturabilityAndControlImagingArea(int nImageWidth, int nImageHeight,
            int mLED, int nLED, int multiple, LEDColorType currentColor, ushort[] imageDataBuffer, Point[] targetPoint, double threshold, int maxGrayScale,
            out int saturabilityPercentage, out int imagingArea)
        {
            // Both outputs stay 0 on the early LOW and HIGH returns, so callers must check the
            // returned ASCIAType before using them.
            saturabilityPercentage = 0;
            imagingArea = 0;

            // Sentinel value. Every path that reaches ControlImagingArea replaces it first.
            LEDColorType actuallyColor = LEDColorType.LED_COLOR_COUNT;

            int saturabilityValueColor = 0;
            int saturabilityValueSecondaryColor = 0;

            // The ASType result is not checked, so the decision below rests only on
            // saturabilityPercentage. saturabilityValueColor is the mean of the brightest pixels
            // and becomes the reference level for the imaging area.
            AnalyzeSaturability(nImageWidth, nImageHeight, mLED, nLED, multiple, currentColor, imageDataBuffer, targetPoint, maxGrayScale, out saturabilityValueColor, out saturabilityPercentage);

            // With the default limits: a percentage of 20 or below returns LOW, 21–100 keeps the
            // current color, and anything above 100 tries the secondary color.
            if (saturabilityPercentage <= _minSaturabilityPercentage - 10)
            {
                return ASCIAType.ASCIA_LOW;
            }
            else if (saturabilityPercentage <= _maxSaturabilityPercentage)
            {
                actuallyColor = currentColor;
                saturabilityValueSecondaryColor = saturabilityValueColor;
            }
            else
            {
                // Red and blue fall back to green, and green falls back to blue.
                actuallyColor = GetSecondaryColor(currentColor);

                int saturabilityPercentageSecond = 0;
                int saturabilityValueSecondary = 0;
                AnalyzeSaturability(nImageWidth, nImageHeight, mLED, nLED, multiple, actuallyColor, imageDataBuffer, targetPoint, maxGrayScale, out saturabilityValueSecondary, out saturabilityPercentageSecond);

                // Both colors are over the limit, so no imaging area is computed and imagingArea
                // stays 0.
                if (saturabilityPercentageSecond > _maxSaturabilityPercentage)
                {
                    return ASCIAType.ASCIA_HIGH;
                }
                else
                {
                    saturabilityValueSecondaryColor = saturabilityValueSecondary;
                }
            }

            // The area is counted on the color that passed, using that color's own mean as the
            // threshold base, so the two always refer to the same channel.
            ControlImagingArea(nImageWidth, nImageHeight, mLED, nLED, actuallyColor, imageDataBuffer, targetPoint, saturabilityValueSecondaryColor, threshold, maxGrayScale, out imagingArea);

            return ASCIAType.ASCIA_SUCCESS;
        }
        /// <summary>
        /// 分析得到视场的有效饱和度
        /// </summary>
        ///<param name="nImageWidth">图像的宽度</param>
        /// <param name="nImageHeight">图像的长度</param>
        /// <param name="mLED">竖直方向上的LED个数</param>
        /// <param name="nLED">水平方向上的LED个数</param>
        /// <param name="multiple">饱和度和成像面积对mLED、nLED指定的倍数</param>
        /// <param name="currentColor">颜色类型，三个值之一</param>
        /// <param name="imageDataBuffer">当前视场ushort[x[i],y[i],c[i]]三维数组，x[i]代表x方向上的值，y[i]代表a方向上的值，c[i]颜色通道值</param>
        /// <param name="targetPoint">当前视场LED矩形区域的四个角点</param>
        /// <param name="maxGrayScale">图像中最大灰度值</param>
        /// <param name="saturabilityValue">饱和度值</param>
        /// <param name="saturabilityPercentage">饱和度百分比</param>
        /// <returns>分析结果</returns>
        public ASType AnalyzeSaturability(int nImageWidth, int nImageHeight,
            int mLED, int nLED, int multiple, LEDColorType currentColor, ushort[] imageDataBuffer, Point[] targetPoint, int maxGrayScale,
            out int saturabilityValue, out int saturabilityPercentage)
        {
            // Set before any check, so the field changes even when analysis fails.
            _actuallyColor = currentColor;
            saturabilityValue = 0;
            saturabilityPercentage = 0;

            int overexposurePointQuantity = 0;

            ushort[] sortImageDataRegion = null;


            Rect targetRect;
            Point2Rect(targetPoint, out targetRect);

            ushort[] imageDataRegion = null;
            // The boolean is ignored. For LED_COLOR_COUNT the region comes back as zeros, which
            // leads to a 0 percentage.
            bool getRegionPixelPara = GetRegionPixel(nImageWidth, nImageHeight, currentColor, imageDataBuffer, targetRect, out imageDataRegion);

            // Descending copy, so GetMeanValue can take the brightest pixels from the front.
            // imageDataRegion is left unsorted for the overexposure count.
            bool sortRGBPara = SortRGB(mLED, nLED, multiple, imageDataRegion, out sortImageDataRegion);

            if (!sortRGBPara)
            {
                return ASType.AS_FALSE_SORTRGB;
            }

            // Requires the region to hold at least mLED * nLED * multiple pixels, otherwise
            // indexing throws.
            bool getMeanValuePara = GetMeanValue(mLED, nLED, multiple, sortImageDataRegion, out saturabilityValue);

            if (!getMeanValuePara)
            {
                return ASType.AS_FALSE_GETMEANVALUE;
            }

            // Counts over the whole region, not only the brightest pixels used for the mean.
            bool getOverexposurePointQuantityPara = GetOverexposurePointQuantity(imageDataRegion, maxGrayScale, out overexposurePointQuantity);

            // The boolean is not used, and AS_SUCCESS is returned whenever sorting and averaging
            // succeeded.
            bool calculateSaturabilityPercentagePara = CalculateSaturabilityPercentage(mLED, nLED, maxGrayScale, saturabilityValue, overexposurePointQuantity, out saturabilityPercentage);

            return ASType.AS_SUCCESS;
        }

        /// <summary>
        /// 控制成像面积
        /// </summary>
        ///<param name="nImageWidth">图像的宽度</param>
        /// <param name="nImageHeight">图像的长度</param>
        /// <param name="mLED">矩阵中LED的行数</param>
        /// <param name="nLED">矩阵中LED的列数</param>
        /// <param name="currentColor">颜色类型，三个值之一</param>
        /// <param name="imageDataBuffer">当前视场ushort[x[i],y[i],c[i]]三维数组，x[i]代表x方向上的值，y[i]代表a方向上的值，c[i]颜色通道值</param>
        /// <param name="targetPoint">当前视场LED矩形区域的四个角点</param>
        /// <param name="saturabilityValue">饱和度值</param>
        /// <param name="threshold">阈值化算法的参数</param>
        /// <param name="maxGrayScale">图像中最大灰度值</param>
        /// <param name="imagingArea">成像面积,具体算法为单通道有效的行数/列数</param>
        /// <returns>执行结果</returns>
        public CIAType ControlImagingArea(int nImageWidth, int nImageHeight,
            int mLED, int nLED, LEDColorType currentColor, ushort[] imageDataBuffer, Point[] targetPoint, int saturabilityValue, double threshold, int maxGrayScale,
            out int imagingArea)
        {
            imagingArea = 0;

            // Rejects the sentinel before touching the shared field, so an invalid call leaves
            // _actuallyColor unchanged.
            if (currentColor == LEDColorType.LED_COLOR_COUNT)
            {
                return CIAType.CIA_INVALID_PARAS;
            }

            _actuallyColor = currentColor;

            Rect targetRect;
            Point2Rect(targetPoint, out targetRect);

            ushort[] imageDataRegion = null;
            bool getRegionPixelPara = GetRegionPixel(nImageWidth, nImageHeight, currentColor, imageDataBuffer, targetRect, out imageDataRegion);

            int num = 0;

            // saturabilityValue is the mean from AnalyzeSaturability for the same color. threshold
            // scales it into the cut-off.
            bool getPixelNumberPara = GetPixelNumber(imageDataRegion,saturabilityValue,threshold,out num);

            // Integer division gives whole pixels per LED. For example, 1800 lit pixels over 6x10
            // LEDs gives 30. Zero mLED or nLED throws.
            imagingArea = num / (mLED * nLED);

            return CIAType.CIA_SUCCESS;
        }
        /// <summary>
        /// 获取饱和度百分比计算时使用的另一种颜色类型
        /// </summary>
        /// <param name="currentColor">当前颜色类型三种之一</param>
        /// <returns>另一种颜色类型，对于红光则为绿光</returns>
        public LEDColorType GetSecondaryColor(LEDColorType currentColor)
        {
            // Any value other than the three colors returns the LED_COLOR_COUNT sentinel.
            LEDColorType temporaryColor = LEDColorType.LED_COLOR_COUNT;
            switch (currentColor)
            {
                case LEDColorType.LED_RED:
                    temporaryColor = LEDColorType.LED_GREEN;
                    break;
                case LEDColorType.LED_GREEN:
                    temporaryColor = LEDColorType.LED_BLUE;
                    break;
                case LEDColorType.LED_BLUE:
                    temporaryColor = LEDColorType.LED_GREEN;
                    break;
                default:
                    break;
            }
            return temporaryColor;
        }
        /// <summary>
        /// 获取饱和度百分比计算时使用的另一种颜色类型
        /// </summary>
        /// <param name="currentColor">当前颜色类型三种之一</param>
        /// <returns>另一种颜色类型，对于红光则为蓝光</returns>
        public LEDColorType GetThirdColor(LEDColorType currentColor)
        {
            // Together with GetSecondaryColor this yields both other colors for each input:
            // red→green/blue, green→blue/red, blue→green/red.
            LEDColorType temporaryColor = LEDColorType.LED_COLOR_COUNT;
            switch (currentColor)
            {
                case LEDColorType.LED_RED:
                    temporaryColor = LEDColorType.LED_BLUE;
                    break;
                case LEDColorType.LED_GREEN:
                    temporaryColor = LEDColorType.LED_RED;
                    break;
                case LEDColorType.LED_BLUE:
                    temporaryColor = LEDColorType.LED_RED;
                    break;
                default:
                    break;
            }
            return temporaryColor;
        }

        public bool LocateRegion(int nImageWidth, int nImageHeight, LEDColorType currentColor, ushort[] imageDataBuffer,out Point[] targetPoint, out Rect targetRect)
        {
            targetPoint = null;

            // Builds an 8-bit single-channel copy for the matcher.
            byte[] bufferByte = new byte[nImageWidth * nImageHeight];
            for (int i = 0; i < nImageWidth * nImageHeight; i++)
            {
                // Reads the chosen channel from the interleaved buffer and divides by 1.6. Results
                // above 255 clip, so any input of 408 or more becomes 255, while 300 becomes 187.
                int temporaryInt = (int)(imageDataBuffer[i * 3 + (int)currentColor] / 1.6);
                if (temporaryInt > 255)
                {
                    temporaryInt = 255;
                }
                bufferByte[i] = (byte)temporaryInt;
            }

            LedMatcher matcher = new LedMatcher(nImageWidth, nImageHeight);
            matcher.InitialImageData(bufferByte);

            // Drops the temporary byte buffer and forces a collection before the search runs.
            bufferByte = null;
            GC.Collect();

            Rect tempRect;
            // The search rectangle is inset 50 pixels from every edge. An image 100 pixels or
            // smaller in a dimension gives an inverted rectangle.
            tempRect.left = 50;
            tempRect.right = nImageWidth - 50;
            tempRect.top = 50;
            tempRect.bottom = nImageHeight - 50;
            // targetPoint starts as null and is filled through ref. The code below indexes four
            // corners, ordered as Point2Rect expects.
            matcher.GetTargetRect(tempRect, ref targetPoint);

            targetRect = new Rect();

            // Same bounding logic as Point2Rect, repeated here to return the Rect alongside the
            // points. The method returns true regardless of what the matcher found.
            if (targetPoint[0].X < targetPoint[3].X)
            {
                targetRect.left = targetPoint[0].X;
            }
            else
            {
                targetRect.left = targetPoint[3].X;
            }

            if (targetPoint[0].Y < targetPoint[1].Y)
            {
                targetRect.top = targetPoint[0].Y;
            }
            else
            {
                targetRect.top = targetPoint[1].Y;
            }

            if (targetPoint[1].X < targetPoint[2].X)
            {
                targetRect.right = targetPoint[2].X;
            }
            else
            {
                targetRect.right = targetPoint[1].X;
            }

            if (targetPoint[2].Y < targetPoint[3].Y)
            {
                targetRect.bottom = targetPoint[3].Y;
            }
            else
            {
                targetRect.bottom = targetPoint[2].Y;
            }

            return true;
        }

        public bool AnalyzeOverexposure(int mLED, int nLED, ushort[] imageDataRegion, int maxGrayScale)
        {
            int overexposurePointQuantity = 0;

            GetOverexposurePointQuantity(imageDataRegion, maxGrayScale, out overexposurePointQuantity);

            // Integer division, so the result is true only when the count reaches at least twice
            // the LED count. For example, with 60 LEDs, 119 pixels gives 1 (false) and 120 gives 2
            // (true).
            int multiple = overexposurePointQuantity / (mLED * nLED);

            if (multiple > 1)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region 饱和度算法专用辅助函数

        /// <summary>
        /// 将Point[]类型targetPoint换成Rect类型，该函数只在饱和度算法中使用
        /// 因为在饱和度中需要同一个区域内不同的颜色需要这种转换
        /// </summary>
        /// <param name="targetPoint">Point数组，LED矩形区域的四个顶点 </param>
        /// <param name="targetRect">Rect类型，LED的矩形区域左上角和右下角的坐标，即LED的矩形区域边际点</param>
        private void Point2Rect(Point[] targetPoint, out Rect targetRect)
        {
            // Corners are taken as 0 top-left, 1 top-right, 2 bottom-right, 3 bottom-left. Each
            // edge takes the outer of its two corners, so a slightly tilted quadrilateral is fully
            // enclosed.
            targetRect = new Rect();
            if (targetPoint[0].X < targetPoint[3].X)
            {
                targetRect.left = targetPoint[0].X;
            }
            else
            {
                targetRect.left = targetPoint[3].X;
            }

            if (targetPoint[0].Y < targetPoint[1].Y)
            {
                targetRect.top = targetPoint[0].Y;
            }
            else
            {
                targetRect.top = targetPoint[1].Y;
            }

            if (targetPoint[1].X < targetPoint[2].X)
            {
                targetRect.right = targetPoint[2].X;
            }
            else
            {
                targetRect.right = targetPoint[1].X;
            }

            if (targetPoint[2].Y < targetPoint[3].Y)
            {
                targetRect.bottom = targetPoint[3].Y;
            }
            else
            {
                targetRect.bottom = targetPoint[2].Y;
            }
        }

        /// <summary>
        /// 获取饱和度算法下的LED区域下中某个颜色的像素值
        /// </summary>
        ///<param name="nImageWidth">图像的宽度</param>
        /// <param name="nImageHeight">图像的长度</param>
        /// <param name="currentColor">三种颜色值之一</param>
        /// <param name="imageDataBuffer">当前视场ushort[x[i],y[i],c[i]]三维数组，x[i]代表x方向上的值，y[i]代表a方向上的值，c[i]颜色通道值</param>
        /// <param name="targetRect">LED的矩形区域</param>
        /// <param name="imageDataRegion">ushort[] 当前视场的颜色矩形区域颜色像素值，ushort[]形式</param>
        /// <returns>获取执行成功表示为true，否则返回false</returns>
        private bool GetRegionPixel(int nImageWidth, int nImageHeight, LEDColorType currentColor, ushort[] imageDataBuffer, Rect targetRect, out ushort[] imageDataRegion)
        {
            // Bounds are inclusive, so a rectangle from 10 to 19 spans 10 pixels in that
            // direction.
            int regionLength = (targetRect.right - targetRect.left + 1) * (targetRect.bottom - targetRect.top + 1);
            imageDataRegion = new ushort[regionLength];

            int m = 0;
            int n = 0;

            int roiWidth = targetRect.right - targetRect.left + 1;

            int pixelIndex;

            // The check comes after allocation, so on failure the out array is the full region
            // size, filled with zeros.
            if (currentColor == LEDColorType.LED_COLOR_COUNT)
            {
                return false;
            }

            for (int k = 0; k < regionLength; k++)
            {
                // Converts the flat index into a row and column within the region. With roiWidth
                // 10, k=23 gives row 2, column 3, i.e. image pixel (top+2, left+3).
                m = k / roiWidth;
                n = k - roiWidth * m;
                pixelIndex = (m + targetRect.top) * nImageWidth + (n + targetRect.left);
                // Three interleaved channels per pixel, with the enum value used as the channel
                // offset. The enum order must therefore match the buffer's channel order, and a
                // rectangle outside the image throws.
                imageDataRegion[k] = imageDataBuffer[3 * pixelIndex + (int)currentColor];
            }
            return true;
        }

        /// <summary>
        /// 按降序排列复制imageDataRegion
        /// </summary>
        /// <param name="mLED">矩阵中LED的行数</param>
        /// <param name="nLED">矩阵中LED的列数</param>
        /// <param name="multiple">饱和度和成像面积对mLED、nLED指定的倍数</param>
        /// <param name="imageDataRegion">饱和度算法所需的颜色区域，ushort[]形式</param>
        /// <param name="sortImageDataRegion">排序后的颜色区域，ushort[]形式</param>
        private bool SortRGB(int mLED, int nLED, int multiple, ushort[] imageDataRegion, out ushort[] sortImageDataRegion)
        {
            // Copies into a list so the caller's region array keeps its original order.
            List<ushort> temporaryUshorts = new List<ushort>();
            temporaryUshorts.AddRange(imageDataRegion);

            // An ascending sort followed by Reverse gives descending order, brightest first. The
            // method always reports success.
            temporaryUshorts.Sort();
            temporaryUshorts.Reverse();
            sortImageDataRegion = temporaryUshorts.ToArray();

            return true;
        }

        /// <summary>
        /// 获取饱和度的值
        /// </summary>
        /// <param name="mLED">矩阵中LED的行数</param>
        /// <param name="nLED">矩阵中LED的列数</param>
        /// <param name="multiple">饱和度和成像面积对mLED、nLED指定的倍数</param>
        /// <param name="sortImageDataRegion">饱和度算法所需的颜色区域，ushort[]形式</param>
        /// <param name="saturabilityValue">饱和度值</param>
        private bool GetMeanValue(int mLED, int nLED, int multiple, ushort[] sortImageDataRegion, out int saturabilityValue)
        {
            saturabilityValue = 0;

            // Sums the first mLED * nLED * multiple entries but divides by mLED * nLED only. The
            // result is therefore multiple times the average of those brightest pixels: with 2x3
            // LEDs and multiple 2, the top 12 pixels are summed and divided by 6.
            for (int i = 0; i < mLED * nLED * multiple; i++)
            {
                saturabilityValue += sortImageDataRegion[i];
            }

            saturabilityValue = saturabilityValue / (mLED * nLED);
            return true;
        }

        /// <summary>
        /// 获取饱和度算法所需的颜色区域内的过曝点个数
        /// </summary>
        /// <param name="imageDataRegion">饱和度算法所需的颜色区域，ushort[]形式</param>
        /// <param name="maxGrayScale">图像中最大灰度值</param>
        /// <param name="overexposurePointQuantity">过曝点的个数</param>
        private bool GetOverexposurePointQuantity(ushort[] imageDataRegion, int maxGrayScale, out int overexposurePointQuantity)
        {
            overexposurePointQuantity = 0;

            foreach (ushort s in imageDataRegion)
            {
                // Uses >=, so a pixel exactly at maxGrayScale counts as overexposed.
                if (s >= maxGrayScale)
                {
                    overexposurePointQuantity++;
                }
            }
            return true;
        }

        /// <summary>
        /// 计算饱和度百分比
        /// </summary>
        /// <param name="mLED">矩阵中LED的行数</param>
        /// <param name="nLED">矩阵中LED的列数</param>
        /// <param name="maxGrayScale">最大灰度值</param>
        /// <param name="saturabilityValue">饱和度值</param>
        /// <param name="overexposurePointQuantity">过曝点的个数</param>
        /// <param name="saturabilityPercentage">饱和度百分比</param>
        private bool CalculateSaturabilityPercentage(int mLED, int nLED, int maxGrayScale, int saturabilityValue, int overexposurePointQuantity, out int saturabilityPercentage)
        {
            saturabilityPercentage = 0;

            // Both operands are int, so the division truncates before the value becomes double.
            // For example, 100 * 3000 / 4095 = 73. A zero maxGrayScale throws.
            double temporary = 100 * saturabilityValue / maxGrayScale;

            // Adds 10 points for each LED count's worth of overexposed pixels, also in integer
            // math. For example, 150 pixels over 60 LEDs adds 1500 / 60 = 25, giving 98.
            temporary += 10 * overexposurePointQuantity / (mLED * nLED);
            saturabilityPercentage = (int)temporary;

            return true;
        }

        /// <summary>
        /// 获取LED区域内大于阈值的像素个数
        /// </summary>
        /// <param name="imageDataRegion">饱和度算法所需的颜色区域，ushort[]形式</param>
        /// <param name="saturabilityValue">饱和度值</param>
        /// <param name="threshold">阈值化算法的参数</param>
        /// <param name="number">大于阈值的像素个数</param>
        /// <returns>获取执行成功表示为true，否则返回false</returns>
        private bool GetPixelNumber(ushort[] imageDataRegion, int saturabilityValue, double threshold, out int number)
        {
            number = 0;

            // The cut-off is a fraction or multiple of the color's mean. For example, a mean of
            // 2000 and threshold 0.5 counts pixels strictly above 1000.
            double value = saturabilityValue * threshold;

            foreach (ushort s in imageDataRegion)
            {
                if (s > value)
                {
                    number++;
                }
            }

            return true;
        }

        /// <summary>
        /// 获取成像面积
        /// </summary>
        /// <param name="mLED">矩阵中LED的行数</param>
        /// <param name="nLED">矩阵中LED的列数</param>
        /// <param name="num">大于阈值的像素个数</param>
        private int GetImagingArea(int mLED, int nLED, int num)
        {
            // Same per-LED integer division as the one inlined in ControlImagingArea.
            return num / (mLED * nLED);
        }
        #endregion
        #endregion

        /// <summary>
        /// Result of AnalyzeSaturabilityAndControlImagingArea. Only SUCCESS guarantees that both
        /// out values were computed.
        /// </summary>
        public enum ASCIAType : int
        {
            ASCIA_SUCCESS = 0,
            ASCIA_LOW = 1,
            ASCIA_HIGH = 2,
            ASCIA_SMALL = 3,
            ASCIA_FALSE = 4,
        }

        /// <summary>
        /// Result of AnalyzeSaturability. Neither failure code can occur while SortRGB and
        /// GetMeanValue return true.
        /// </summary>
        public enum ASType : int
        {
            AS_SUCCESS = 0,
            AS_FALSE_SORTRGB = 1,
            AS_FALSE_GETMEANVALUE = 2,
            AS_OTHERS = 3,
        }

        /// <summary>
        /// Result of ControlImagingArea. INVALID_PARAS means the LED_COLOR_COUNT sentinel was
        /// passed.
        /// </summary>
        public enum CIAType : int
        {
            CIA_SUCCESS = 0,
            CIA_INVALID_PARAS = 1,
            CIA_OTHERS = 3,
        }
    }
}
