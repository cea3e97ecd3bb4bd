namespace Brivizo.Tweening
{
    ///<summary>
    ///Represents an object containing separate X, Y and Z coordinates
    ///supporting the setting of these values via scripting or code.
    ///</summary>
    public interface ITweenableXYZ : ITweenableXY, ITweenable
    {
        ///<summary>
        /// The current Z coordinate.
        ///</summary>
        double Z { get; set; }
    }
}
