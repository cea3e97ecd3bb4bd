namespace Brivizo
{
	/// <summary>
	/// What a ClientMessage holds: BinaryData or a string.
	/// </summary>
	public enum MessageType
	{
		Binary,
		Text,
	}
}
