using System;

namespace SuperBernieWorld.Maps {
	/// <summary>
	/// A map object that can't become an entity; the map that holds it doesn't load.
	/// </summary>
	public class EntityLoadException : Exception {

		public EntityLoadException(string message)
			: base(message) {
		}

		/// <summary>
		/// name is the object's name in the map, added to the message when there is one.
		/// </summary>
		public EntityLoadException(string message, string name)
			: base(name == null ? message : message.TrimEnd('.') + ". Name was '" + name + "'.") {
		}
	}
}
