/*
 * xUnit tests for SaturabilityAndImagingArea built on tiny interleaved RGB frames. Frame writes
 * chosen channel values into an all-zero buffer. Corners turns inclusive bounds into the four
 * corner points in the order top-left, top-right, bottom-right, bottom-left. The cases cover the
 * combined analysis with its switch to another color, saturation, imaging area, region location,
 * overexposure, percentage comparison, interval extrapolation, color conversion and the secondary
 * and third color of each color.
 */
using System.Collections.Generic;
using System.Drawing;
using Nova.Correct.Base;
using Xunit;
using static Nova.Correct.Saturability.SaturabilityAndImagingArea;

namespace Nova.Correct.Saturability.Tests
{
    public class SaturabilityAndImagingAreaTests
    {
        //4×3像素的图像，LED区域为左上(1,0)到右下(3,1)，1行2列LED，分别在第1列和第3列
        private const int ImageWidth = 4;
        private const int ImageHeight = 3;
        /// <summary>
        /// Corners(1,0,3,1) spans columns 1 to 3 and rows 0 to 1 of the 4×3 frame, which leaves row
        /// 2 and column 0 outside the region.
        /// </summary>
        private static readonly Point[] RegionCorners = Corners(1, 0, 3, 1);

        /// <summary>
        /// xUnit builds a new test class instance for each case, so settings changed on this
        /// analyzer do not carry over between cases.
        /// </summary>
        private readonly SaturabilityAndImagingArea _analyzer = new SaturabilityAndImagingArea();

        /// <summary>
        /// 构造交错RGB图像，在给定像素的给定颜色通道上写入给定值
        /// </summary>
        private static ushort[] Frame(int width, int height, params (int x, int y, LEDColorType color, ushort value)[] pixels)
        {
            ushort[] imageDataBuffer = new ushort[width * height * 3];
            foreach (var pixel in pixels)
            {
                // Same index as the analyzer input, 3*(y*width+x)+color; a later entry for the
                // same slot overwrites an earlier one.
                imageDataBuffer[3 * (pixel.y * width + pixel.x) + (int)pixel.color] = pixel.value;
            }
            return imageDataBuffer;
        }

        /// <summary>
        /// 矩形的四个角点：左上、右上、右下、左下
        /// </summary>
        private static Point[] Corners(int left, int top, int right, int bottom)
        {
            return new Point[] { new Point(left, top), new Point(right, top), new Point(right, bottom), new Point(left, bottom) };
        }

        /// <summary>
        /// In the last two rows green is 400 and the expected ActuallyColor is blue, the secondary
        /// color of green in the table further down. Blue at 300 is expected to succeed with area
        /// 1, while blue at 700 is expected to give ASCIA_HIGH.
        /// </summary>
        [Theory]
        [InlineData(50, 0, 100.0, ASCIAType.ASCIA_LOW, LEDColorType.LED_GREEN, 0)]
        [InlineData(250, 0, 100.0, ASCIAType.ASCIA_SUCCESS, LEDColorType.LED_GREEN, 2)]
        [InlineData(400, 300, 60.0, ASCIAType.ASCIA_SUCCESS, LEDColorType.LED_BLUE, 1)]
        [InlineData(400, 700, 60.0, ASCIAType.ASCIA_HIGH, LEDColorType.LED_BLUE, 0)]
        public void AnalyzeSaturabilityAndControlImagingAreaFallsBackToSecondaryColor(ushort green, ushort blue, double maxPercentage,
            ASCIAType expected, LEDColorType expectedColor, int expectedImagingArea)
        {
            //绿色LED各占2个像素，蓝色LED各占1个像素
            ushort[] frame = Frame(ImageWidth, ImageHeight,
                (1, 0, LEDColorType.LED_GREEN, green), (1, 1, LEDColorType.LED_GREEN, green),
                (3, 0, LEDColorType.LED_GREEN, green), (3, 1, LEDColorType.LED_GREEN, green),
                (1, 0, LEDColorType.LED_BLUE, blue), (3, 0, LEDColorType.LED_BLUE, blue));
            _analyzer.MaxSaturabilityPercentage = maxPercentage;

            ASCIAType result = _analyzer.AnalyzeSaturabilityAndControlImagingArea(ImageWidth, ImageHeight, 1, 2, 2, LEDColorType.LED_GREEN,
                frame, RegionCorners, 0.4, 1000, out _, out int imagingArea);

            Assert.Equal(expected, result);
            Assert.Equal(expectedColor, _analyzer.ActuallyColor);
            Assert.Equal(expectedImagingArea, imagingArea);
        }

        [Fact]
        public void AnalyzeSaturabilityAddsOverexposedPixelsToPercentage()
        {
            // Red is 1000 at (1,0) and 600 at (3,0); the expected value 800 equals their mean, and
            // the expected percentage is 85.
            ushort[] frame = Frame(ImageWidth, ImageHeight, (1, 0, LEDColorType.LED_RED, 1000), (3, 0, LEDColorType.LED_RED, 600));

            ASType result = _analyzer.AnalyzeSaturability(ImageWidth, ImageHeight, 1, 2, 1, LEDColorType.LED_RED, frame, RegionCorners, 1000,
                out int saturabilityValue, out int saturabilityPercentage);

            Assert.Equal(ASType.AS_SUCCESS, result);
            Assert.Equal(800, saturabilityValue);
            Assert.Equal(85, saturabilityPercentage);
        }

        [Fact]
        public void ControlImagingAreaCountsPixelsOverThresholdPerLed()
        {
            // Each LED has two green pixels at 250 inside the region, and the expected imaging
            // area is 2.
            ushort[] frame = Frame(ImageWidth, ImageHeight,
                (1, 0, LEDColorType.LED_GREEN, 250), (1, 1, LEDColorType.LED_GREEN, 250),
                (3, 0, LEDColorType.LED_GREEN, 250), (3, 1, LEDColorType.LED_GREEN, 250));

            CIAType result = _analyzer.ControlImagingArea(ImageWidth, ImageHeight, 1, 2, LEDColorType.LED_GREEN, frame, RegionCorners, 500, 0.4, 1000, out int imagingArea);
            // LED_COLOR_COUNT is the invalid color, so the call must return CIA_INVALID_PARAS and
            // also set the area to 0.
            CIAType invalid = _analyzer.ControlImagingArea(ImageWidth, ImageHeight, 1, 2, LEDColorType.LED_COLOR_COUNT, frame, RegionCorners, 500, 0.4, 1000, out int invalidArea);

            Assert.Equal(CIAType.CIA_SUCCESS, result);
            Assert.Equal(2, imagingArea);
            Assert.Equal(CIAType.CIA_INVALID_PARAS, invalid);
            Assert.Equal(0, invalidArea);
        }

        [Fact]
        public void LocateRegionFindsCornersOfLitGridInsideSearchRect()
        {
            //2×3个LED，每个2×2像素，第i行第j列的左上角在(60 + 10j, 60 + 10i)；搜索区域外有更亮的点，区域内有不到最亮一半的暗点
            var pixels = new List<(int, int, LEDColorType, ushort)>
            {
                (10, 10, LEDColorType.LED_BLUE, 400),
                (55, 55, LEDColorType.LED_BLUE, 100),
            };
            // led % 3 picks the column and led / 3 the row, giving 2 rows by 3 columns; the last
            // LED's bottom-right pixel is (60+20+1, 60+10+1) = (81,71).
            for (int led = 0; led < 6; led++)
            {
                for (int pixel = 0; pixel < 4; pixel++)
                {
                    pixels.Add((60 + 10 * (led % 3) + pixel % 2, 60 + 10 * (led / 3) + pixel / 2, LEDColorType.LED_BLUE, 300));
                }
            }
            ushort[] frame = Frame(140, 140, pixels.ToArray());

            bool result = _analyzer.LocateRegion(140, 140, LEDColorType.LED_BLUE, frame, out Point[] targetPoint, out Rect targetRect);

            Assert.True(result);
            // The brighter point at (10,10) and the dim point at (55,55) must not move the
            // corners, which must match the lit grid exactly.
            Assert.Equal(Corners(60, 60, 81, 71), targetPoint);
            Assert.Equal(new Rect { left = 60, top = 60, right = 81, bottom = 71 }, targetRect);
        }

        [Theory]
        [InlineData(4, true)]
        [InlineData(3, false)]
        public void AnalyzeOverexposureNeedsMoreThanOneOverexposedPixelPerLed(int overexposed, bool expected)
        {
            ushort[] region = new ushort[6];
            // Only the first entries, as many as given, are set to 1000 and the rest stay 0; 4
            // such entries are expected to give true and 3 to give false.
            for (int i = 0; i < overexposed; i++)
            {
                region[i] = 1000;
            }

            Assert.Equal(expected, _analyzer.AnalyzeOverexposure(1, 2, region, 1000));
        }

        [Theory]
        [InlineData(40, 70, true)]
        [InlineData(40, 15, true)]
        [InlineData(40, 50, false)]
        public void ContrastSaturabilityPercentageReportsChangeOverHalf(int saturabilityPercentage1, int saturabilityPercentage2, bool expected)
        {
            // Starting from 40, a rise to 70 or a drop to 15 is expected to be reported, while 50
            // is not.
            Assert.Equal(expected, _analyzer.ContrastSaturabilityPercentage(saturabilityPercentage1, saturabilityPercentage2));
        }

        [Theory]
        [InlineData(5, 10, 20)]
        [InlineData(15, 10, 30)]
        [InlineData(20, 10, 40)]
        [InlineData(50, 10, 60)]
        [InlineData(5, 0, 60)]
        public void IntervalSpeculateTotalSaturabilityPercentageClampsMultipleToOneThroughThree(int imagingArea, int bottom, int expected)
        {
            //区域10×bottom，成像面积乘以LEDTotal / LEDInterval = 10
            Assert.Equal(expected, _analyzer.IntervalSpeculateTotalSaturabilityPercentage(Corners(0, 0, 10, bottom), 1, imagingArea, 10, 20));
        }

        [Fact]
        public void GreenSaturabilityPercentageConvertsToRedAndBlue()
        {
            // A green percentage of 50 is expected to map to 20 for red and 42 for blue.
            Assert.Equal(20, _analyzer.GreenToRedSaturabilityPercentage(50));
            Assert.Equal(42, _analyzer.GreenToBlueSaturabilityPercentage(50));
        }

        [Theory]
        [InlineData(LEDColorType.LED_RED, LEDColorType.LED_GREEN, LEDColorType.LED_BLUE)]
        [InlineData(LEDColorType.LED_GREEN, LEDColorType.LED_BLUE, LEDColorType.LED_RED)]
        [InlineData(LEDColorType.LED_BLUE, LEDColorType.LED_GREEN, LEDColorType.LED_RED)]
        [InlineData(LEDColorType.LED_COLOR_COUNT, LEDColorType.LED_COLOR_COUNT, LEDColorType.LED_COLOR_COUNT)]
        public void SecondaryAndThirdColorFollowEachColor(LEDColorType currentColor, LEDColorType secondary, LEDColorType third)
        {
            // Per the rows above, the secondary color of red is green, of green is blue and of
            // blue is green, and LED_COLOR_COUNT maps to itself.
            Assert.Equal(secondary, _analyzer.GetSecondaryColor(currentColor));
            Assert.Equal(third, _analyzer.GetThirdColor(currentColor));
        }
    }
}
