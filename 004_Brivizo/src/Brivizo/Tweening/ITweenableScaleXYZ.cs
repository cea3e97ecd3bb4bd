namespace Brivizo.Tweening
{
    ///<summary>
    ///Represents an object containing separate X, Y and Z scale values
    ///supporting the setting of these values via scripting or code.
    ///</summary>
    public interface ITweenableScaleXYZ : ITweenableScaleXY, ITweenable
    {
        ///<summary>
        /// The current depth scale.
        ///</summary>
        double ScaleZ { get; set; }
    }
}
