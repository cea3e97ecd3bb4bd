namespace Brivizo.Tweening
{
    ///<summary>
    ///Represents an object containing an opacity value (0-1) and supporting
    ///the setting of this value via scripting or code.
    ///</summary>
    public interface ITweenableOpacity : ITweenable
    {
        ///<summary>
        /// A value between 0(transparent)-1(opaque) representing the overall percent
        /// opacity applied to an object.
        ///</summary>
        double Opacity { get; set; }
    }
}
