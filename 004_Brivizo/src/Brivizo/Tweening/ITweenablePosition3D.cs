namespace Brivizo.Tweening
{
    ///<summary>
    ///Represents an object containing a 3D position and supporting
    ///the setting of this value via scripting or code.
    ///</summary>
    public interface ITweenablePosition3D : ITweenableXYZ, ITweenableXY, ITweenable
    {
        ///<summary>
        /// The current position.
        ///</summary>
        Vector3 Position { get; set; }
    }
}
