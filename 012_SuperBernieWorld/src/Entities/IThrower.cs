/*
 * Declares one Throw method taking a double named alpha.
 */
namespace SuperBernieWorld.Entities
{
	public interface IThrower
	{
		void Throw(double alpha);
	}
}
