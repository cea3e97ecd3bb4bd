namespace Brivizo.Tweening
{
	///<summary>
	///Marks an object whose properties a target tween (<see cref="Tween.Target"/>) can animate;
	///the ITweenable* interfaces derived from it name the properties.
	///</summary>
	public interface ITweenable
	{
	}
}
