namespace LoreFinder.Entities
{
	/// <summary>
	/// An entity that corruption turns; a map turns each one it spawns anew, and force turns it at
	/// any corruption.
	/// </summary>
	public interface ITurnable
	{
		void Turn(bool force);
	}
}
