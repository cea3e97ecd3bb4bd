/*
 * Names the cutscene kinds, with None meaning no cutscene.
 */
namespace SuperBernieWorld
{
	public enum CutsceneStateValue
	{
		None,
		Flag,
		Boss,
		Ending,
	}
}
