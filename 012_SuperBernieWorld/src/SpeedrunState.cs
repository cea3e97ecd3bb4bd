namespace SuperBernieWorld {
	/// <summary>
	/// The values that SpeedrunHelper.State.Cutscene takes, for the tools that read it.
	/// </summary>
	public static class SpeedrunState {
		public static class CutsceneState {
			public const int None = (int)CutsceneStateValue.None;
			public const int Flag = (int)CutsceneStateValue.Flag;
			/// <summary>
			/// The lever scene, where Bernie drops the boss.
			/// </summary>
			public const int Bernie = (int)CutsceneStateValue.Boss;
			/// <summary>
			/// The last castle's scene, where Trump speaks before the lever.
			/// </summary>
			public const int TrumpChat = (int)CutsceneStateValue.Ending;
		}
	}
}
