namespace Brivizo.Tweening
{
    ///<summary>
    ///Represents an object containing separate X and Y coordinates
    ///supporting the setting of these values via scripting or code.
    ///</summary>
    public interface ITweenableXY : ITweenable
    {
        ///<summary>
        /// The current X coordinate.
        ///</summary>
        double X { get; set; }

        ///<summary>
        /// The current Y coordinate.
        ///</summary>
        double Y { get; set; }
    }
}
