/*
 * Two press kinds, with Press and Repeated as aliases for Down and Hold.
 */
namespace LD32
{
	public enum PressType
	{
		Down,
		Hold,

		Press = Down,
		Repeated = Hold,
	}
}
