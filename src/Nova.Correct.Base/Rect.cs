/*
 * Bounds are inclusive, so left == right and top == bottom covers one pixel.
 */
namespace Nova.Correct.Base
{
    /// <summary>
    /// 矩形区域，左上角和右下角的坐标，边界包含在区域内
    /// </summary>
    public struct Rect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
