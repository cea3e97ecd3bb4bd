namespace Brivizo.Tweening
{
    ///<summary>
    ///Represents an object containing separate X and Y scale values
    ///supporting the setting of these values via scripting or code.
    ///</summary>
    public interface ITweenableScaleXY : ITweenable
    {
        ///<summary>
        /// The current horizontal scale.
        ///</summary>
        double ScaleX { get; set; }

        ///<summary>
        /// The current vertical scale.
        ///</summary>
        double ScaleY { get; set; }
    }
}
