namespace Brivizo
{
	/// <summary>
	/// The array of a dynamic JSON graph (<see cref="Serialization.Json.Parse(string, bool)"/>,
	/// <see cref="DynamicMap"/>): it grows when an index past its end is set and has the script
	/// name <c>length</c> for its count.
	/// </summary>
	public class DynamicList : FlexibleList<object>
	{
		public int length
		{
			get { return Count; }
		}
	}
}
