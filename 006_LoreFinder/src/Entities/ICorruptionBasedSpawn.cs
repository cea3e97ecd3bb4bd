namespace LoreFinder.Entities
{
	/// <summary>
	/// An entity that a map holds only while the corruption is at least CorruptionGreaterEqual.
	/// </summary>
	public interface ICorruptionBasedSpawn
	{
		int CorruptionGreaterEqual { get; set; }
	}
}
