namespace Brivizo.Tweening
{
    ///<summary>
    ///Represents an object containing a 2D position and supporting
    ///the setting of this value via scripting or code.
    ///</summary>
    public interface ITweenablePosition : ITweenableXY, ITweenable
    {
        ///<summary>
        /// The current position.
        ///</summary>
        Vector2 Position { get; set; }
    }
}
