/*
 * Keeps one GameState object with sequential field layout pinned in memory, so its address stays
 * fixed while pinned. Initialize must run before State is used, and Free unpins it and clears
 * state.
 */
using System;
using System.Runtime.InteropServices;

namespace SuperBernieWorld {
	public static class SpeedrunHelper {
		private const UInt64 uniqueTag = 28556934560040779;
		// Bump byte after changes that need to invalidate old data
		private const byte gameID = 1;
		// Combine tag with gameID at creation, check on entry
		private const UInt64 tag = (uniqueTag ^ ((UInt64)gameID << 56));

		private static GCHandle handle;
		private static GameState state;

		public static void Initialize()
		{
			// A second Initialize throws; after Free the state is null again and Initialize can
			// run once more.
			if (state != null)
			{
				throw new InvalidOperationException("Can't initialize SpeedrunHelper: was already initialized (state was not null)");
			}
			state = new GameState(tag);
			handle = GCHandle.Alloc(state, GCHandleType.Pinned);
		}

		public static void Free()
		{
			if (state != null)
			{
				handle.Free();
				state = null;
			}
		}

		public static GameState State
		{
			get { return state; }
		}

		[StructLayout(LayoutKind.Sequential)]
		public class GameState
		{
			public UInt64 Tag;
			public Int32 GameStarted;
			public Int32 CurrentLevel;
			public Int32 Cutscene;

			public GameState(UInt64 tag)
			{
				Tag = tag;
				GameStarted = 0;
				// -1 marks no current level; the title screen writes the same value back on start.
				CurrentLevel = -1;
				Cutscene = 0;
			}
		}
	}
}
