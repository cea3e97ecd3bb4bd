/*
 * Exposes ShellState, which Physics checks so bouncing shells kill enemies.
 */
namespace SuperBernieWorld.Entities
{
	public interface IShellEntity
	{
		ShellState ShellState { get; }
	}
}
