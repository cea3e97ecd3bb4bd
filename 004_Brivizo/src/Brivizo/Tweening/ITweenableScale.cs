namespace Brivizo.Tweening
{
    ///<summary>
    ///Represents an object containing a 2D scale and supporting
    ///the setting of this value via scripting or code.
    ///</summary>
    public interface ITweenableScale : ITweenableScaleXY, ITweenable
    {
        ///<summary>
        /// The current scale.
        ///</summary>
        Vector2 Scale { get; set; }
    }
}
