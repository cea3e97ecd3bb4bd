namespace Brivizo.Tweening
{
    ///<summary>
    ///Represents an object containing a 3D scale and supporting
    ///the setting of this value via scripting or code.
    ///</summary>
    public interface ITweenableScale3D : ITweenableScaleXYZ, ITweenableScaleXY, ITweenable
    {
        ///<summary>
        /// The current scale.
        ///</summary>
        Vector3 Scale { get; set; }
    }
}
