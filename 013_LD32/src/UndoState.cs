/*
 * Snapshot holder: entity property maps keyed by ID, player and fab IDs, per-layer int lists with
 * a rectangle, and music settings. The constructor starts both dictionaries empty.
 */
using System;
using System.Collections.Generic;
using Brivizo;

namespace LD32
{
	public class UndoState
	{
		public Dictionary<IncrementalID, Dictionary<string, object>> Entities;
		public IncrementalID PlayerID;
		public IncrementalID FabID;
		public Dictionary<int, Tuple<List<int>, Rectangle>> LayerData;
		public string Music;
		public bool LoopMusic;
		public UndoState()
		{
			Entities = new Dictionary<IncrementalID, Dictionary<string, object>>();
			LayerData = new Dictionary<int, Tuple<List<int>, Rectangle>>();
		}
	}
}
