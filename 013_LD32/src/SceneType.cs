/*
 * Scene kinds: Intermission at 0, Map at 1, CreditSequence at 2.
 */
namespace LD32
{
	public enum SceneType
	{
		Intermission = 0,
		Map = 1,
		CreditSequence = 2,
	}
}
