/*
 * Holds the lines spoken in each cutscene as an ordered list of exchanges, each built from a
 * portrait asset and a line of text. Init builds the whole list at once, and a scene is looked up
 * by its index in Scenes.
 */
using System.Collections.Generic;

namespace SuperBernieWorld
{
	public static class Cutscenes
	{
		/// <summary>
		/// Null until Init runs. Init assigns a new list rather than adding to the old one, so
		/// calling it again does not duplicate scenes.
		/// </summary>
		public static List<Dialogue[]> Scenes;

		public static void Init()
		{
			Scenes = new List<Dialogue[]>();

			Scenes.Add(new Dialogue[] {
				new Dialogue(AssetType.PortraitCruz, "I don't think it's government's job to find health care for people. I think it's the individual's job to find health care."),
				new Dialogue(AssetType.PortraitBernie, "'Medicare for All' will lower health care costs in this country by $450 billion a year and save the lives of 68,000 people who would otherwise have died."),
			});
			Scenes.Add(new Dialogue[] {
				new Dialogue(AssetType.PortraitJordan, "The American people are tired of the out-of-control spending, and they want Washington to get their act in order and stop spending money we don't have."),
				new Dialogue(AssetType.PortraitBernie, "The American people are tired of subsidizing multi-billionaires who own some of the largest and most profitable corporations in America."),
			});
			Scenes.Add(new Dialogue[] {
				new Dialogue(AssetType.PortraitMcConnell, "Think of me as the Grim Reaper!"),
				new Dialogue(AssetType.PortraitBernie, "I don't tolerate bullshit terribly well."),
			});
			Scenes.Add(new Dialogue[] {
				new Dialogue(AssetType.PortraitTrump, "It's you!"),
				new Dialogue(AssetType.PortraitBernie, "Not me, us!"),
			});
		}
	}
}
