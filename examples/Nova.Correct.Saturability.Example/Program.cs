/*
 * Builds a synthetic 200×200 interleaved RGB frame holding an 8×8 grid of lit green LEDs, then
 * drives the analyzer in the order it needs. LocateRegion runs first and finds the corner points
 * of the lit area. Those points go into AnalyzeSaturabilityAndControlImagingArea together with the
 * thresholds. The result, the percentage, the imaging area and the analyzer's ActuallyColor are
 * then printed.
 */
using System;
using System.Drawing;
using Nova.Correct.Base;
using Nova.Correct.Saturability;

namespace Nova.Correct.Saturability.Example
{
    /// <summary>
    /// 示例：在合成的200×200图像上定位LED区域，再分析绿色的饱和度与成像面积
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            const int imageWidth = 200;
            const int imageHeight = 200;

            //8×8个绿色LED，每个占2×2个像素，第i行第j列LED的左上角像素在(60 + 10j, 60 + 10i)
            ushort[] imageDataBuffer = new ushort[imageWidth * imageHeight * 3];
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    // Each LED covers 2×2 pixels: pixel % 2 is the column offset and pixel / 2 the
                    // row offset, so pixel 3 lands at (+1, +1).
                    for (int pixel = 0; pixel < 4; pixel++)
                    {
                        int x = 60 + 10 * j + pixel % 2;
                        int y = 60 + 10 * i + pixel / 2;
                        // Three channels per pixel, with the enum value as the channel offset; for
                        // example, green of pixel (60,60) sits at index 3*(60*200+60)+1 = 36181.
                        imageDataBuffer[3 * (y * imageWidth + x) + (int)LEDColorType.LED_GREEN] = 300;
                    }
                }
            }

            SaturabilityAndImagingArea analyzer = new SaturabilityAndImagingArea();

            Point[] targetPoint;
            Rect targetRect;
            analyzer.LocateRegion(imageWidth, imageHeight, LEDColorType.LED_GREEN, imageDataBuffer, out targetPoint, out targetRect);
            Console.WriteLine("角点: " + string.Join(" ", targetPoint));

            int saturabilityPercentage;
            int imagingArea;
            SaturabilityAndImagingArea.ASCIAType result = analyzer.AnalyzeSaturabilityAndControlImagingArea(imageWidth, imageHeight,
                8, 8, 4, LEDColorType.LED_GREEN, imageDataBuffer, targetPoint, 0.2, 4095,
                out saturabilityPercentage, out imagingArea);

            Console.WriteLine("结果: " + result);
            Console.WriteLine("饱和度百分比: " + saturabilityPercentage);
            Console.WriteLine("成像面积: " + imagingArea);
            // ActuallyColor is read after the analysis because, as the tests show, it can end up
            // different from the green that was requested.
            Console.WriteLine("实际颜色: " + analyzer.ActuallyColor);
        }
    }
}
