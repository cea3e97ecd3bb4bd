namespace LoreFinder
{
	/// <summary>
	/// The clock a camera shake runs on: game time, which stops while the game does, or real time.
	/// </summary>
	public enum ShakeType
	{
		Game,
		Real,
	}
}
