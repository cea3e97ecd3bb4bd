/*
 * Entity type numbers for trees, stored in Entity.Type; Oak is 1.
 */
namespace Shards.Entities
{
	public static class Trees
	{
		public const int Oak = 1;
	}
}
