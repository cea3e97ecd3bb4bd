namespace Brivizo
{
	/// <summary>
	/// When GL debug output is checked: Interval checks it every OpenGLDebugOptions.Interval.
	/// </summary>
	public enum OpenGLDebugFrequency
	{
		Interval,
	}
}
