namespace Brivizo.Tweening
{
    ///<summary>
    ///Represents an object containing a color and supporting
    ///the setting of this color via scripting or code. 
    ///<para />
    ///Due to float pt. errors an integer cannot be supported
    ///in this case. RGBA only for now.
    ///</summary>
    public interface ITweenableColor : ITweenable
    {
        ///<summary>
        /// The current color.
        ///</summary>
		HdrColor Color { get; set; }
    }
}
