namespace LoreFinder
{
	/// <summary>
	/// What the player has found: the pistol, and the abilities that lore of index 2 to 5 unlocks.
	/// </summary>
	public enum PlayerFlags
	{
		Pistol,
		Fireball,
		StoneSkin,
		ArcaneLeap,
		DimensionalDoor,
	}
}
