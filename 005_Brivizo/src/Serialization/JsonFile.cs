/*
 * Wraps JSON text as a loadable text file and converts its parsed contents into an instance of a
 * requested class type.
 */
using System;
using System.Runtime.CompilerServices;
using Brivizo.Text;

namespace Brivizo.Serialization {
	[LoadableFrom(FileType.JSON)]
	public class JsonFile : TextFile {
		[Reflectable]
		public JsonFile(string json) : base(json) {
		}

		public T Deserialize<T>() where T : class {
			return Json.Convert<T>(Json.Parse(Contents));
		}
	}
}
