namespace Shards.Entities
{
	/// <summary>
	/// The entity type identifiers kept in Entity.Type. A tree has the identifier of Trees.Oak.
	/// </summary>
	public enum EntityType
	{
		Warrior = 0,
		Tree = Trees.Oak
	}
}
