/*
 * Each enum value is also the channel offset inside every interleaved RGB pixel triple.
 */
namespace Nova.Correct.Base
{
    /// <summary>
    /// LED颜色类型，值即交错RGB图像中该颜色通道的下标
    /// </summary>
    public enum LEDColorType : int
    {
        LED_RED = 0,
        LED_GREEN = 1,
        LED_BLUE = 2,
        LED_COLOR_COUNT = 3,//颜色个数，同时表示无效颜色
    }
}
