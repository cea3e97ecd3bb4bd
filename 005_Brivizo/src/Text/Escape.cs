namespace Brivizo.Text
{
	/// <summary>
	/// Code points of the control characters that layout code switches on.
	/// </summary>
	public static class Escape
	{
		public const uint Linefeed = 0x0A;
		public const uint CarriageReturn = 0x0D;
	}
}
