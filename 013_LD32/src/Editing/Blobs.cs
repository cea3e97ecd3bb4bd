/*
 * Holds the default and wall blob tables. Each one is built with 16-pixel tiles from its JSON file
 * under the content root when that file's load callback runs. Each field stays null until then,
 * which is what Loaded checks.
 */
using Brivizo;
using Brivizo.Serialization;
using Brivizo.Text;

namespace LD32.Editing
{
	public static class Blobs
	{
		public static BlobIndices Default;
		public static BlobIndices Walls;
		
		public static void Load(ContentManager content)
		{
			File.Load<TextFile>(Platform.CombinePaths(content.ContentRoot, "defaultblob.json"), (FileResult f) =>
			{
				Default = new BlobIndices(Brivizo.Serialization.Json.Parse((string)((FileResult<TextFile>)f).Value), 16);
			});
			File.Load<TextFile>(Platform.CombinePaths(content.ContentRoot, "wallblob.json"), (FileResult f) =>
			{
				Walls = new BlobIndices(Brivizo.Serialization.Json.Parse((string)((FileResult<TextFile>)f).Value), 16);
			});
		}
		
		public static bool Loaded
		{
			// True once both files are ready.
			get { return Walls != null && Default != null; }
		}
	}
}
