namespace Brivizo.Tweening
{
    ///<summary>
    ///Represents an object containing a size and supporting
    ///the setting of this value via scripting or code.
    ///</summary>
    public interface ITweenableSize : ITweenable
    {
        ///<summary>
        /// The current size.
        ///</summary>
        SizeF Size { get; set; }
    }
}
