/*
 * Runs a small game window for each fact and loads content from the tests' Data folder through a
 * ContentManager that logs every Load call. Loads started in LoadContent return at once with
 * unloaded objects. The game's Update frames return early while LoadingContent is true; once it is
 * false, the loaded callback runs its checks and the game closes. Assets made of several files,
 * like Note, get FinalizeContent calls until all their files are in, and virtual files added to
 * File are served to the same loads as files on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Brivizo.Audio;
using Brivizo.Collections;
using Brivizo.Serialization;
using Brivizo.Text;
using Xunit;

namespace Brivizo.Tests.Engine
{
	/// <summary>
	/// Content loads in a running game, whose frames pump File and the content; the content root
	/// is the tests' Data folder.
	/// </summary>
	[Collection("Window")]
	public class ContentTests
	{
		/// <summary>
		/// The content root, and also where the facts read files directly.
		/// </summary>
		static readonly string data = Path.Combine(Path.GetDirectoryName(typeof(ContentTests).Assembly.Location), "Data");

		/// <summary>
		/// An asset like the games' maps and fonts: a text file and a JSON file, finished by
		/// FinalizeContent once both are in.
		/// </summary>
		class Note : IAsset
		{
			/// <summary>
			/// Pending results of the two file loads; FinalizeContent checks both before it touches
			/// Value.
			/// </summary>
			FileResult<TextFile> text;
			FileResult<JsonFile> json;
			/// <summary>
			/// Counts FinalizeContent calls so a fact can see when the manager stops making them.
			/// </summary>
			public int Finalized;
			public string Text;
			public JsonValue Json;

			public bool Ready => Loaded;
			public bool Loaded { get; private set; }
			public string Name { get; private set; }
			public event AssetLoadedHandler OnLoad;

			/// <summary>
			/// Starts both file loads from the same base name and returns without waiting for them.
			/// </summary>
			public void Load(ContentManager content, string file, string name, params object[] args)
			{
				Name = name;
				text = File.Load<TextFile>(file + ".txt");
				json = File.Load<JsonFile>(file + ".json");
			}

			public void FinalizeContent()
			{
				Finalized++;
				// Returns early until both files are in, then parses them, sets Loaded and raises
				// OnLoad. The fact expects no further calls once Loaded is set.
				if (!text.Loaded || !json.Loaded)
					return;
				Text = text.Value.Contents;
				Json = Brivizo.Serialization.Json.Parse(json.Value.Contents);
				Loaded = true;
				OnLoad?.Invoke(this);
			}
		}

		/// <summary>
		/// Sees every load, as a packed-content manager overriding Load does.
		/// </summary>
		class RecordingContent : ContentManager
		{
			public readonly List<string> Loads = new List<string>();

			public RecordingContent(GraphicsDevice device) : base(device, data) { }

			/// <summary>
			/// Logs the type and name before calling the base, so repeat loads answered from the
			/// cache are logged too.
			/// </summary>
			public override T Load<T>(string name, params object[] args)
			{
				Loads.Add(typeof(T).Name + " " + name);
				return base.Load<T>(name, args);
			}
		}

		/// <summary>
		/// Runs load in LoadContent with a RecordingContent, then frames until the content is in,
		/// then loaded.
		/// </summary>
		class ContentGame : GameContainer
		{
			/// <summary>
			/// load runs inside LoadContent; loaded runs in the first frame where nothing is still
			/// loading.
			/// </summary>
			readonly Action<ContentGame> load, loaded;

			public ContentGame(Action<ContentGame> load, Action<ContentGame> loaded) : base(64, 64)
			{
				this.load = load;
				this.loaded = loaded;
			}

			/// <summary>
			/// The new property hides the base one to return the recording type. The cast holds
			/// because LoadContent installs a RecordingContent before load can read it.
			/// </summary>
			public new RecordingContent Content => (RecordingContent)base.Content;

			public override void LoadContent()
			{
				base.Content = new RecordingContent(GraphicsDevice);
				load(this);
			}

			public override void Update(TimeSpan gameTime, TimeSpan elapsed)
			{
				if (Content.LoadingContent)
				{
					// After 10 s of game time it gives up with TimeoutException, which escapes
					// Run, instead of waiting forever.
					if (gameTime.TotalSeconds > 10)
						throw new TimeoutException("The content did not load.");
					return;
				}
				// Close follows the loaded checks, so they run inside the last frame.
				loaded(this);
				Close();
			}

			public static void Run(Action<ContentGame> load, Action<ContentGame> loaded)
			{
				// Run blocks until Close, and using then disposes the game.
				using (var game = new ContentGame(load, loaded))
					game.Run();
			}
		}

		[Fact]
		public void TexturesSoundsAndAssetsLoadAsynchronouslyThroughLoad()
		{
			Texture texture = null;
			Note note = null;
			Sound sound = null;
			AudioManager manager = null;
			var raised = new List<string>();
			ContentGame.Run(game =>
			{
				var content = game.Content;
				texture = content.LoadTexture("square.png", false, false, false);
				texture.OnLoad += a => raised.Add("texture " + a.Name);
				note = content.Load<Note>("note");
				note.OnLoad += a => raised.Add("note " + a.Name);
				manager = new AudioManager(game.AudioContext);
				sound = content.LoadSound("tone", manager);
				// Right after the calls nothing is in yet, because the loads are asynchronous.
				Assert.False(texture.Loaded);
				Assert.True(content.LoadingContent);
				Assert.False(content.IsContentReady);
				// Loading the same name again returns the cached object, yet the call still goes
				// through Load and appears in the log.
				Assert.Same(texture, content.LoadTexture("square.png"));
				Assert.Same(note, content.Load<Note>("note"));
			}, game =>
			{
				// The log holds the three first loads in order, then the two repeats. Only the
				// texture and the note have OnLoad handlers, so raised holds two events, sorted
				// because their order is not fixed.
				Assert.Equal(new[] { "Texture square.png", "Note note", "Sound tone", "Texture square.png", "Note note" }, game.Content.Loads);
				Assert.Equal(new[] { "note note", "texture square.png" }, raised.OrderBy(r => r));

				Assert.Equal(2, texture.Width);
				var pixels = new SubTexture(texture).GetPixelData(new Rectangle(0, 0, 2, 2));
				// The expected bytes come from square.png, the 2×2 image in Data.
				Assert.Equal(255, pixels[0, 0, 0]);
				Assert.Equal(128, pixels[1, 1, 3]);
				// A handler added after the texture has loaded runs at once.
				texture.OnLoad += a => raised.Add("late");
				Assert.Equal("late", raised.Last());

				Assert.Equal("Brivizo content ✓\n", note.Text);
				// JSON numbers come back as double.
				Assert.Equal(2, (double)note.Json["width"]);
				// No FinalizeContent after the note is loaded.
				int finalized = note.Finalized;
				game.Content.FinalizeContent();
				Assert.Equal(finalized, note.Finalized);

				var instance = sound.Play(1);
				Assert.Equal(AudioState.Playing, instance.State);
				Assert.Contains(instance, manager);
				instance.Stop();
				Assert.DoesNotContain(instance, manager);
			});
		}

		[Fact]
		public void VirtualFilesAreServedByFileLoad()
		{
			// Builds one archive holding four files back to back. The JSON is gzip-compressed, and
			// only entry 1 gets true as its last argument.
			var text = Encoding.UTF8.GetBytes("packed text");
			var json = Encoding.UTF8.GetBytes("{\"width\": 3}");
			byte[] gzip;
			using (var packed = new MemoryStream())
			{
				using (var compress = new GZipStream(packed, CompressionMode.Compress))
					compress.Write(json, 0, json.Length);
				gzip = packed.ToArray();
			}
			var square = System.IO.File.ReadAllBytes(Path.Combine(data, "square.png"));
			var tone = System.IO.File.ReadAllBytes(Path.Combine(data, "tone.ogg"));
			var files = new[] { text, gzip, square, tone };
			var archive = new BinaryData(files.SelectMany(f => f).ToArray());
			var names = new[] { "note.txt", "note.json", "square.png", "theme.ogg" };
			var collection = new BinFileCollection();
			// offset grows by each file's length after its entry is added, so entry i starts where
			// entry i - 1 ended; the gzip entry starts at 11, the length of "packed text".
			for (int i = 0, offset = 0; i < files.Length; offset += files[i++].Length)
				collection.Add(new BinFileEntry(archive, Path.Combine(data, "packed", names[i]), offset, files[i].Length, i == 1));
			File.AddVirtualFiles(collection);
			Assert.True(File.IsVirtualFile(Path.Combine(data, "packed", "note.txt")));
			// Registration is global: adding the same names a second time throws
			// FileLoadException.
			Assert.Throws<FileLoadException>(() => File.AddVirtualFiles(collection));

			Note note = null;
			Texture texture = null;
			Music music = null;
			ContentGame.Run(game =>
			{
				// Names resolve against the content root, so packed/note reaches the virtual
				// entries.
				note = game.Content.Load<Note>("packed/note");
				texture = game.Content.LoadTexture("packed/square.png");
				music = game.Content.LoadMusic("packed/theme", new AudioManager(game.AudioContext));
			}, game =>
			{
				Assert.Equal("packed text", note.Text);
				Assert.Equal(3, (double)note.Json["width"]);
				Assert.Equal(2, texture.Height);
				Assert.True(music.Loaded);
				// Music is cached like other content, so Load<Music> returns the same object.
				Assert.Same(music, game.Content.Load<Music>("packed/theme"));
			});
		}

		[Fact]
		public void MissingAndBrokenFilesFail()
		{
			ContentGame.Run(game =>
			{
				// A missing file throws from the load and leaves nothing behind to wait for.
				Assert.Throws<FileLoadException>(() => game.Content.LoadTexture("missing.png"));
				Assert.Throws<FileLoadException>(() => game.Content.LoadTexture("missing.png"));
				Assert.Throws<FileLoadException>(() => game.Content.LoadSound("missing", null));
				// After the failed loads nothing is pending, so the first frame goes straight to
				// the loaded callback.
				Assert.False(game.Content.LoadingContent);
				// Note2 lacks LoadableFrom, and Note3 has the attribute but only a default
				// constructor; File.Load rejects both before reading anything.
				Assert.Throws<MissingAttributeException>(() => File.Load<Note2>(Path.Combine(data, "note.txt")));
				Assert.Throws<MissingConstructorException>(() => File.Load<Note3>(Path.Combine(data, "note.txt")));
				Assert.Throws<InvalidFormatException>(() => File.Load<TextFile>("note.txt", null, FileLocation.SpecificStorage));
			}, game => { });

			// A file that doesn't decode fails in the frame that delivers it.
			var error = Assert.Throws<FileLoadException>(() => ContentGame.Run(game => game.Content.LoadTexture("broken.png"), game => { }));
			Assert.Contains("broken.png", error.Message);
		}

		class Note2 : IFileResult { }

		[LoadableFrom(FileType.Text)]
		class Note3 : IFileResult { }
	}
}
