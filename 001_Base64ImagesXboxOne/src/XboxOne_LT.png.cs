/*
 * Holds a PNG data URI as a compile-time string constant.
 */
namespace Base64Images.XboxOne
{
    public class XboxOne_LT
    {
        public const string Data = "data:image/png;base64,";
    }
}
