namespace Brivizo.Tweening
{
    ///<summary>
    ///Represents an object containing a rotation and supporting
    ///the setting of this value via scripting or code.
    ///</summary>
    public interface ITweenableRotation : ITweenable
    {
        ///<summary>
        /// The current rotation.
        ///</summary>
        float Rotation { get; set; }
    }
}
