/*
 * Exercises a key-value store kept in a file under the configuration home. Storage scopes paths
 * under a root, while LocalStorage reads and writes the same entries by full path. Each stored
 * string carries a short header in front of its payload, which can be text, packed text, bytes or
 * JSON. The static constructor points XDG_CONFIG_HOME at a fresh temporary folder before any
 * Storage exists. Each fact uses its own root, so the facts do not see each other's entries.
 */
using System;
using System.IO;
using System.Linq;
using Brivizo.Compression;
using Brivizo.IO;
using Xunit;

namespace Brivizo.Tests.Common
{
	public class StorageTests
	{
		/// <summary>
		/// The GUID in the folder name gives each test run its own folder, so no entries from an
		/// earlier run remain.
		/// </summary>
		internal static readonly string Folder = Path.Combine(Path.GetTempPath(), "brivizo-storage-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// The store lives in the storage folder under the configuration home, here a new
		/// temporary one; the games' tests store there too.
		/// </summary>
		static StorageTests()
		{
			Directory.CreateDirectory(Folder);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
		}

		public class Scores : IMappable<Scores>
		{
			public int best;
			public string name;

			/// <summary>
			/// Reads best and name off the dynamic map and returns this, so the caller gets back
			/// the same object it passed in.
			/// </summary>
			public Scores FromDynamicMap(dynamic map)
			{
				best = map.best;
				name = map.name;
				return this;
			}
		}

		[Fact]
		public void StoresTextBinaryAndObjects()
		{
			var storage = new Storage("StorageTests");
			// Paths are case-sensitive: volume and Volume are separate entries. A leading slash or
			// the full root path reach the same entry as the relative name.
			storage.Write("volume", "80");
			storage.Write("Volume", "60");
			Assert.Equal("80", storage.ReadText("/volume"));
			Assert.Equal("60", LocalStorage.ReadText("StorageTests/Volume"));
			// The store's file sits under the configuration folder set in the static constructor,
			// at LandeRel/storage.db.
			Assert.True(System.IO.File.Exists(Path.Combine(Folder, "LandeRel", "storage.db")));

			var text = string.Concat(Enumerable.Repeat("tile 1, tile 2; ", 40)) + "é ✓";
			storage.Write("packed", text, StorageEncoding.LZStringBase64);
			storage.Write("uri", text, StorageEncoding.LZStringBase64Uri);
			// The text repeats one phrase 40 times, so packing must bring it under a quarter of
			// its length, and the stored string keeps its "02" header in front of the packed data.
			Assert.True(LocalStorage.ReadRaw("/StorageTests/packed").Length < text.Length / 4);
			Assert.StartsWith("02", LocalStorage.ReadRaw("/StorageTests/packed"));
			Assert.Equal(text, storage.ReadText("packed"));
			Assert.Equal(text, storage.ReadText("uri"));

			storage.Write("bin", new BinaryData(new byte[] { 1, 2, 255 }));
			Assert.Equal(255, storage.ReadBinary("bin")[2]);
			// Inspect writes one line per entry, giving the path, the bytes and, in parentheses,
			// the kind and the encoding.
			Assert.Contains("/StorageTests/bin: [1, 2, 255] (Binary/None)", storage.Inspect());

			storage.WriteObject("scores", new Scores { best = 5, name = "ann" });
			// Objects are stored as JSON text after a "20" header.
			Assert.StartsWith("20{", LocalStorage.ReadRaw("/StorageTests/scores"));
			var scores = new Scores();
			storage.ReadObject("scores", ref scores);
			Assert.Equal("ann", scores.name);
			Assert.Equal(5, storage.ReadObject<Scores>("scores").best);

			// Ordinal order puts uppercase V before all lowercase letters, so Volume comes first
			// and volume comes last.
			Assert.Equal(new[] { "/StorageTests/Volume", "/StorageTests/bin", "/StorageTests/packed", "/StorageTests/scores", "/StorageTests/uri", "/StorageTests/volume" },
				storage.Paths.OrderBy(p => p, StringComparer.Ordinal));
			Assert.True(storage.Remove("volume"));
			Assert.False(storage.Contains("volume"));
			// Removing a path that no longer exists returns false instead of throwing.
			Assert.False(storage.Remove("volume"));
			storage.Write("x_y", "1");
			// A query for x_z must not return x_y, so the underscore in a path matches only
			// itself.
			Assert.Empty(LocalStorage.GetPaths("StorageTests/x_z"));
			storage.Clear();
			Assert.Empty(storage.Paths);
		}

		[Fact]
		public void StorageErrors()
		{
			var storage = new Storage(new Storage("StorageErrors"), "sub");
			// A child Storage joins its parent's root and its own name, ending in a slash, so
			// relative paths land under StorageErrors/sub/.
			Assert.Equal("StorageErrors/sub/", storage.Root);
			Assert.Throws<StorageException>(() => storage.ReadText("missing"));
			storage.Write("bin", new BinaryData(new byte[] { 1 }));
			Assert.Throws<StorageException>(() => storage.ReadText("bin"));
			LocalStorage.WriteRaw("/StorageErrors/sub/raw", "zz");
			// Neither raw value, zz nor F0, reads back as a text entry, and each read throws
			// StorageException.
			Assert.Throws<StorageException>(() => storage.ReadText("raw"));
			LocalStorage.WriteRaw("/StorageErrors/sub/raw", "F0");
			Assert.Throws<StorageException>(() => storage.ReadText("raw"));
			// Writing with LZStringUTF16 is refused, while the two Base64 encodings used above are
			// accepted.
			Assert.Throws<InvalidOperationException>(() => storage.Write("x", "y", StorageEncoding.LZStringUTF16));
			Assert.Throws<ArgumentException>(() => new Storage(""));
		}

		[Fact]
		public void LZStringRoundTrips()
		{
			// An empty string, a single character, a repeating run, and text with accents, a
			// surrogate pair and a NUL must each survive all three encodings.
			foreach (var text in new[] { "", "a", "abababababababab", "Grüße 😀 ✓ \u0000 end" })
			{
				Assert.Equal(text, LZString.DecompressFromUTF16(LZString.CompressToUTF16(text)));
				Assert.Equal(text, LZString.DecompressFromBase64(LZString.CompressToBase64(text)));
				Assert.Equal(text, LZString.DecompressFromEncodedURIComponent(LZString.CompressToEncodedURIComponent(text)));
			}
			// The fixed outputs pin the exact encoded form, not only the round trip. An empty
			// Base64 string decompresses to null rather than to an empty string.
			Assert.Equal("BIUwNmD2A0AEDukBOYAmQ===", LZString.CompressToBase64("Hello, world"));
			Assert.Equal("IYI17SKA", LZString.CompressToEncodedURIComponent("abababababababab"));
			Assert.Null(LZString.DecompressFromBase64(""));
		}
	}
}
