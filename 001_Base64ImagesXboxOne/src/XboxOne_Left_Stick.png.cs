/*
 * Holds a PNG data URI as a const string, which compiles into each caller's code.
 */
namespace Base64Images.XboxOne
{
    public class XboxOne_Left_Stick
    {
        public const string Data = "data:image/png;base64,";
    }
}
