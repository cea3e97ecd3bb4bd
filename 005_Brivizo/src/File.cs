/*
 * Loads game files in the background and hands the results back through a two-step handoff. Load
 * resolves the path, picks a constructor on T from its LoadableFromAttribute, checks that the file
 * exists, and queues a type-specific reader on the thread pool. Each reader stores raw data in the
 * result's IntermediateValue and pushes the result onto finishedFiles, even when it fails.
 * EmptyQueue turns each finished result into its T value and moves it to loadedList, and Update
 * then fires onLoad or onError. Registered virtual files are read from memory instead of a disk
 * file with the same full path.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Reflection;

using Brivizo.Audio;
using Brivizo.Gif;
using Brivizo.DotNet;
using Brivizo.Collections;

namespace Brivizo {
	public delegate void FileLoadedDelegate(FileResult result);
	public delegate void FileErrorDelegate(FileResult result);

	/// <summary>A file provider magically provides Brivizo with the ability to read files. What a crazy coincidence</summary>
	public static class File {
		/// <summary>How many files can we be loading at the same time? This was chosen to alleviate file contention issues. I like 4.</summary>
		public const int MaxConcurrentLoadingFiles = 4;
		/// <summary>
		/// Holds results between Load and FileLoaded; only Load and FileLoaded touch it, never the
		/// pool threads.
		/// </summary>
		static List<FileResult> loadingList = new List<FileResult>();
		/// <summary>
		/// Holds results whose value is built and that are waiting for Update to run their
		/// callbacks.
		/// </summary>
		static List<FileResult> loadedList = new List<FileResult>();
		/// <summary>
		/// Keyed by full AppContent path, so every lookup must use a transformed path.
		/// </summary>
		static Dictionary<string, BinFileEntry> virtualFiles = new Dictionary<string, BinFileEntry>();

		static StreamWriter debugWriter;
		static FileStream debugStream;
		static bool debug = false;

		static readonly string[] pathSepArr = new string[] { Platform.PathSeparator };

		static IFileProvider provider = new FNAFileProvider();
		/// <summary>
		/// Hands results from pool threads to EmptyQueue; every reader and every recoverable
		/// TryLoad failure ends by enqueuing here.
		/// </summary>
		static LockFreeQueue<FileResult> finishedFiles = new LockFreeQueue<FileResult>();

		static File() {
			if (debug) {
				debugStream = new FileStream("_file_debug_brivizo.log", FileMode.Append, FileAccess.Write, FileShare.Write);
				debugWriter = new StreamWriter(debugStream);
				debugWriter.AutoFlush = true;
			}
		}

		/// <summary>Adds all of the files in the given bin file to the virtual file list</summary>
		public static void AddVirtualFiles(BinFileCollection binFile) {
			// Each entry's name is resolved as AppContent; a repeated key throws, and entries
			// added before it stay registered.
			foreach (var file in binFile) {
				var loc = TransformPath(file.Name, FileLocation.AppContent);
				if (virtualFiles.ContainsKey(loc))
					throw new FileLoadException("Virtual file collision, file '"+loc+"' was added twice.");
				virtualFiles[loc] = file;
			}
		}

		static BinFileEntry GetVirtualFile(string location) {
			BinFileEntry res;
			if (virtualFiles.TryGetValue(location, out res))
				return res;
			return null;
		}

		/// <summary>Returns true if the specified file is virtual.</summary>
		public static bool IsVirtualFile(string location, FileLocation locType = FileLocation.AppContent) {
			location = TransformPath(location, locType);
			return virtualFiles.ContainsKey(location);
		}

		public static string TransformPath(string location, FileLocation locType) {
			// A rooted path is only made full and used as is, whatever locType says.
			if (Platform.IsPathRooted(location) || locType == FileLocation.Direct)
				return Platform.GetFullPath(location);

			if (locType == FileLocation.AppContent)
				return Platform.CombinePaths(Platform.AppContentPath, Platform.NormalizePath(location));

			if (locType == FileLocation.Storage)
				return Platform.CombinePaths(Platform.GetStoragePath(), location);

			// Example with separator "/": "//saves/slot1.dat" loses its leading separators, splits
			// at most once into "saves" and "slot1.dat", and resolves through
			// GetStoragePath("saves", "slot1.dat"); "saves" alone gives one part and throws.
			if (locType == FileLocation.SpecificStorage) {
				location = Platform.NormalizePath(location);
				while (location.StartsWith(Platform.PathSeparator))
					location = location.Substring(Platform.PathSeparator.Length);
				var args = location.Split(pathSepArr, 2, StringSplitOptions.RemoveEmptyEntries);
				if (args.Length < 2)
					throw new InvalidFormatException(string.Format("Could not transform File location '{0}' to {1} type: location did not include base folder", location, locType.GetName<FileLocation>()));
				return Platform.GetStoragePath(args[0], args[1]);
			}

			throw new NotImplementedException("Unknown FileLocation type " + locType.GetName<FileLocation>() + " in File.TransformPath");
		}

		/// <summary>Loads the specified file asynchronously from AppContent; the result's Loaded tells when it is done.</summary>
		public static FileResult<T> Load<T>(string location) where T : class, IFileResult {
			return Load<T>(location, null, null, FileLocation.AppContent, null);
		}
		/// <summary>Loads the specified file asynchronously, calling onLoad when the load finishes. Loads files from AppContent by default.</summary>
		public static FileResult<T> Load<T>(string location, FileLoadedDelegate onLoad, string name = null) where T : class, IFileResult {
			return Load<T>(location, onLoad, null, FileLocation.AppContent, name);
		}
		/// <summary>Loads the specified file asynchronously, calling onLoad when the load finishes. Loads files from the given FileLocation.</summary>
		public static FileResult<T> Load<T>(string location, FileLoadedDelegate onLoad, FileLocation locType, string name = null) where T : class, IFileResult {
			return Load<T>(location, onLoad, null, locType, name);
		}
		/// <summary>Loads the specified file asynchronously, calling onLoad when the load finishes. Loads files from AppContent by default.</summary>
		public static FileResult<T> Load<T>(string location, FileLoadedDelegate onLoad, FileErrorDelegate onError, string name = null) where T : class, IFileResult {
			return Load<T>(location, onLoad, onError, FileLocation.AppContent, name);
		}
		/// <summary>Loads the specified file asynchronously, calling onLoad when the load finishes. Loads files from the given FileLocation.</summary>
		public static FileResult<T> Load<T>(string location, FileLoadedDelegate onLoad, FileErrorDelegate onError, FileLocation locType, string name = null) where T : class, IFileResult {
			location = TransformPath(location, locType);

			// T must carry LoadableFromAttribute, and its FileType decides which single-argument
			// constructor T needs, so a missing constructor fails here before anything is queued.
			var tAttrib = typeof(T).GetAttribute<LoadableFromAttribute>(false);
			if (tAttrib == null)
				throw new MissingAttributeException(typeof(T), typeof(LoadableFromAttribute));
			ConstructorInfo constructor = null;
			if (tAttrib.FileType == FileType.Canvas) {
				constructor = typeof(T).GetConstructor(new Type[]{typeof(Canvas)});
				if (constructor == null)
					throw new MissingConstructorException(typeof(T), typeof(Canvas));
			} else if (tAttrib.FileType == FileType.Binary) {
				constructor = typeof(T).GetConstructor(new Type[]{typeof(BinaryData)});
				if (constructor == null)
					throw new MissingConstructorException(typeof(T), typeof(BinaryData));
			} else if (tAttrib.FileType == FileType.Text) {
				constructor = typeof(T).GetConstructor(new Type[]{typeof(string)});
				if (constructor == null)
					throw new MissingConstructorException(typeof(T), typeof(string));
			} else if (tAttrib.FileType == FileType.Sound) {
				constructor = typeof(T).GetConstructor(new Type[]{typeof(Sound)});
				if (constructor == null)
					throw new MissingConstructorException(typeof(T), typeof(Sound));
			} else if (tAttrib.FileType == FileType.Music) {
				constructor = typeof(T).GetConstructor(new Type[]{typeof(Music)});
				if (constructor == null)
					throw new MissingConstructorException(typeof(T), typeof(Music));
			} else if (tAttrib.FileType == FileType.GIF) {
				constructor = typeof(T).GetConstructor(new Type[]{typeof(AnimatedGif)});
				if (constructor == null)
					throw new MissingConstructorException(typeof(T), typeof(AnimatedGif));
			}

			// The result is registered as loading before its reader is queued. The Load* call
			// below checks existence synchronously, so a missing file throws from this method
			// rather than reporting through onError.
			var res = new FileResult<T>(constructor, tAttrib.FileType, location, name, onLoad, onError);
			loadingList.Add(res);
			// Binary also serves as the reader for any FileType not listed.
			switch (tAttrib.FileType) {
				case FileType.Canvas:
					LoadCanvas(res, location, onLoad, name);
					break;
				case FileType.Binary:
				default:
					LoadBinary(res, location, onLoad, name);
					break;
				case FileType.Text:
					LoadText(res, location, onLoad, name);
					break;
				case FileType.Sound:
					LoadSound(res, location, onLoad, name);
					break;
				case FileType.Music:
					LoadMusic(res, location, onLoad, name);
					break;
				case FileType.GIF:
					LoadGif(res, location, onLoad, name);
					break;
			}
			return res;
		}

		/// <summary>
		/// Reached through EmptyQueue's reflection call, with T taken from the result's runtime
		/// type. Each branch converts IntermediateValue to the argument type chosen in Load and
		/// invokes T's constructor. An exception there becomes the result's Error instead of
		/// escaping, and Loaded is set only after the value is stored, so Value stays null on any
		/// failure.
		/// </summary>
		static void FileLoaded<T>(FileResult<T> result) where T : class, IFileResult {
			loadingList.Remove(result);
			if (result.Error == null) {
				try {
				if (result.Type == FileType.Canvas) {
					var cv = ImageToCanvas(result);
					var res = result.InvokeConstructor(cv);
					result.SetValue(res);
				} else if (result.Type == FileType.Binary) {
					var bin = RequestToBinaryData(result);
					var res = result.InvokeConstructor(bin);
					result.SetValue(res);
				} else if (result.Type == FileType.Text) {
					var txt = RequestToText(result);
					var res = result.InvokeConstructor(txt);
					result.SetValue(res);
				} else if (result.Type == FileType.Sound) {
					var snd = BufferedAudioToSound(result);
					var res = result.InvokeConstructor(snd);
					result.SetValue(res);
				} else if (result.Type == FileType.Music) {
					var mus = StreamingAudioToMusic(result);
					var res = result.InvokeConstructor(mus);
					result.SetValue(res);
				} else if (result.Type == FileType.GIF) {
					var gif = GetAnimatedGif(result);
					var res = result.InvokeConstructor(gif);
					result.SetValue(res);
				}
				result.Loaded = true;
				} catch (Exception e) {
					result.Error = e;
				}
			}
			// Cleared on success and failure alike, so the result no longer holds the raw bytes or
			// decoded data.
			result.IntermediateValue = null;
			loadedList.Add(result);
		}
		/// <summary>Called by the Game class every loop. Don't call it manually.</summary>
		public static void Update() {
			// Takes results from the end of the list, so the one added last is dispatched first.
			// Each result is removed before its callback runs; an error with no onError handler is
			// thrown out of Update, and the remaining results wait for the next call.
			while (loadedList.Count > 0) {
				// Read before the try so the out-of-memory log can name the file.
				var location = loadedList[loadedList.Count-1].Location;
				try {
					int removeAt = loadedList.Count-1;
					var res = loadedList[removeAt];
					loadedList.RemoveAt(removeAt);
					if (res.Error == null) {
						if (res.OnLoad != null) {
							res.OnLoad(res);
						}
					} else {
						if (res.OnError != null) {
							res.OnError(res);
						} else throw res.Error;
					}
				} catch (OutOfMemoryException e) {
					if (debug) {
						debugWriter.WriteLine("Out of memory on file " + location + ": " + e.Message);
						debugWriter.WriteLine(e.StackTrace);
					}
					throw;
				}
			}
		}

		/// <summary>Gets an appropriate mime type for the given file, based on its file extension.</summary>
		public static string MimeTypeFromFile(string file) {
			if (file == null) throw new ArgumentNullException("file");
			return MimeTypeFromExt(Platform.GetExtension(file));
		}

		/// <summary>Gets an appropriate mime type for files with the given extension.</summary>
		public static string MimeTypeFromExt(string ext) {
			if (ext == null) throw new ArgumentNullException("ext");

			// Cases are extensions without a leading dot and match in any letter case: "PNG" gives
			// image/png, while ".png" or an unknown extension falls to application/octet-stream.
			switch (ext.ToLowerInvariant()) {
				case "txt":
				case "ini":
				case "json":
				case "js":
				case "frag":
				case "vert":
					return "text/plain";
				case "htm":
				case "html":
				case "php":
				case "asp":
				case "aspx":
					return "text/html";
				case "png":
					return "image/png";
				case "jpg":
				case "jpeg":
					return "image/jpeg";
				case "gif":
					return "image/gif";
				case "bmp":
					return "image/bmp";
				case "svg":
					return "image/svg+xml";
				case "ogg":
					return "audio/ogg";
				case "mid":
				case "midi":
					return "audio/midi";
				case "wav":
					return "audio/wav";
				case "mp4":
					return "audio/mp4";
				case "mp3":
					return "audio/mpeg";
				case "tga":
					return "image/x-targa";
				default:
					return "application/octet-stream";
			}
		}

		static void LoadCanvas<T>(FileResult<T> res, string location, FileLoadedDelegate onLoad, string name = null) where T : class, IFileResult {
			CheckExistsFile(location);
			QueueItem(LoadImage, res);
		}
		static void LoadBinary<T>(FileResult<T> res, string location, FileLoadedDelegate onLoad, string name = null) where T : class, IFileResult {
			CheckExistsFile(location);
			QueueItem(LoadBytes, res);
		}
		static void LoadText<T>(FileResult<T> res, string location, FileLoadedDelegate onLoad, string name = null) where T : class, IFileResult {
			CheckExistsFile(location);
			QueueItem(LoadString, res);
		}
		static void LoadSound<T>(FileResult<T> res, string location, FileLoadedDelegate onLoad, string name = null) where T : class, IFileResult {
			// Audio locations come without an extension; AudioContext.AudioExtension is appended
			// here and again in the reader.
			CheckExistsFile(location+AudioContext.AudioExtension);
			QueueItem(LoadSound, res);
		}
		static void LoadMusic<T>(FileResult<T> res, string location, FileLoadedDelegate onLoad, string name = null) where T : class, IFileResult {
			CheckExistsFile(location+AudioContext.AudioExtension);
			QueueItem(LoadMusic, res);
		}
		static void LoadGif<T>(FileResult<T> res, string location, FileLoadedDelegate onLoad, string name = null) where T : class, IFileResult {
			CheckExistsFile(location);
			QueueItem(LoadGif, res);
		}

		/// <summary>
		/// Accepts either a file on disk or a registered virtual file at the full path.
		/// </summary>
		static void CheckExistsFile(string file) {
			if (!System.IO.File.Exists(file) && !virtualFiles.ContainsKey(file)) {
				throw new FileLoadException("File not found '" + file + "'");
			}
		}

		/// <summary>
		/// The work item carries both the reader and the result because the pool callback takes a
		/// single object.
		/// </summary>
		static void QueueItem<T>(LoadFunc func, FileResult<T> res) where T : class, IFileResult {
			ThreadPool.QueueUserWorkItem(TryLoad, new FileWorkItem(func, res));
		}

		static void TryLoad(object o) {
			var fw = (FileWorkItem)o;
			TryLoad(fw.Func, fw.Res);
		}

		/// <summary>
		/// An exception from the reader is stored on the result, and the result is still enqueued,
		/// so the failure reaches onError through the normal path. When no result can be recovered
		/// there is nothing to report to, and the failure is thrown on the pool thread instead.
		/// </summary>
		static void TryLoad(params object[] args) {
			var func = args[0] as LoadFunc;
			var res = args[1] as FileResult;
			if (func != null && res != null) {
				try {
					func(res);
				} catch (Exception e) {
					res.Error = e;
					finishedFiles.Enqueue(res);
				}
			} else {
				if (func != null) throw new FileLoadException("TryLoad failed: could not cast second argument to FileResult");
				if (res != null) {
					res.Error = new FileLoadException("TryLoad for file '" + res.Location + "' failed: could not cast first argument to LoadFunc");
					finishedFiles.Enqueue(res);
				} else throw new FileLoadException("TryLoad failed: could not cast first argument to LoadFunc, could not cast second argument to FileResult");
			}
		}

		/// <summary>
		/// A null image from the provider still enqueues the result, leaving IntermediateValue
		/// unset when ImageToCanvas receives it.
		/// </summary>
		static void LoadImage(FileResult res) {
			object image = provider.LoadImage(res);
			if (image == null) {
				finishedFiles.Enqueue(res);
				return;
			}
			res.IntermediateValue = image;
			finishedFiles.Enqueue(res);
		}

		/// <summary>Opens a file, given by its full path, for reading: the virtual file of that path if there is one, else the file on disk.</summary>
		public static Stream OpenRead(string location) {
			var virtualFile = GetVirtualFile(location);
			if (virtualFile == null)
				return System.IO.File.OpenRead(location);
			var data = virtualFile.Read();
			return new MemoryStream(((IBinaryDataDotNet)data).Data, 0, data.Length, false);
		}

		/// <summary>
		/// Copies through a MemoryStream so virtual and disk sources are read the same way.
		/// </summary>
		static byte[] ReadAllBytes(string location) {
			using (var stream = OpenRead(location))
			using (var bytes = new MemoryStream()) {
				stream.CopyTo(bytes);
				return bytes.ToArray();
			}
		}

		static void LoadBytes(FileResult res) {
			var bytes = ReadAllBytes(res.Location);
			res.IntermediateValue = bytes;
			finishedFiles.Enqueue(res);
		}
		static void LoadString(FileResult res) {
			string str;
			using (var reader = new StreamReader(OpenRead(res.Location)))
				str = reader.ReadToEnd();
			res.IntermediateValue = str;
			finishedFiles.Enqueue(res);
		}
		static readonly object musicLock = new object();
		/// <summary>
		/// musicLock lets only one sound or music load run at a time across pool threads.
		/// </summary>
		static void LoadSound(FileResult res) {
			lock (musicLock) {
				// A virtual file is decoded from its bytes, which gives the Sound itself.
				var file = res.Location+AudioContext.AudioExtension;
				if (virtualFiles.ContainsKey(file))
					res.IntermediateValue = AudioContext.PlatformAudio.LoadSound(null, new BinaryData(ReadAllBytes(file)), MimeTypeFromFile(file));
				else
					res.IntermediateValue = AudioContext.PlatformAudio.LoadSound(file);
				finishedFiles.Enqueue(res);
			}
		}
		static void LoadMusic(FileResult res) {
			lock (musicLock) {
				var file = res.Location+AudioContext.AudioExtension;
				// Uses the same split between virtual and disk files as LoadSound, with the MIME
				// type taken from the appended extension.
				if (virtualFiles.ContainsKey(file))
					res.IntermediateValue = AudioContext.PlatformAudio.LoadMusic(null, new BinaryData(ReadAllBytes(file)), MimeTypeFromFile(file));
				else
					res.IntermediateValue = AudioContext.PlatformAudio.LoadMusic(file);
				finishedFiles.Enqueue(res);
			}
		}
		static void LoadGif(FileResult res) {
			var bytes = ReadAllBytes(res.Location);
			res.IntermediateValue = new AnimatedGif(new BinaryData(bytes));
			finishedFiles.Enqueue(res);
		}

		static Canvas ImageToCanvas(FileResult result) {
			return provider.ImageToCanvas(result);
		}
		static BinaryData RequestToBinaryData(FileResult result) {
			var byt = (byte[])result.IntermediateValue;
			return new BinaryData(byt);
		}
		static string RequestToText(FileResult result) {
			var str = (string)result.IntermediateValue;
			return str;
		}
		/// <summary>
		/// Readers may return either a platform buffered sound, which is wrapped, or a finished
		/// Sound, which is cast through.
		/// </summary>
		static Sound BufferedAudioToSound(FileResult result) {
			var snd = result.IntermediateValue as IBufferedSound;
			return snd != null ? new Sound(snd) : (Sound)result.IntermediateValue;
		}
		static Music StreamingAudioToMusic(FileResult result) {
			var strm = result.IntermediateValue as IStreamedSound;
			return strm != null ? new Music(strm) : (Music)result.IntermediateValue;
		}
		static AnimatedGif GetAnimatedGif(FileResult result) {
			return (AnimatedGif)result.IntermediateValue;
		}

		/// <summary>Empties the preprocessed file queue, erroring if there is any major problem in doing so. You shouldn't have to ever call this.</summary>
		public static void EmptyQueue() {
			while (!finishedFiles.IsEmpty) {
				var file = finishedFiles.Dequeue();
				var genType = file.GetType().GetGenericArguments().FirstOrDefault();
				if (genType == null) throw new TypeReflectionException("Generic type was null");
				typeof(File).GetMethod("FileLoaded", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(genType).Invoke(null, new object[]{file});
			}
		}

		/// <summary>
		/// Bundles a reader and its result into the single state object that ThreadPool passes to
		/// TryLoad.
		/// </summary>
		class FileWorkItem {
			public readonly LoadFunc Func;
			public readonly FileResult Res;
			public FileWorkItem(LoadFunc func, FileResult res) {
				Func = func;
				Res = res;
			}
		}

		delegate void LoadFunc(FileResult res);
	}
	
	/// <summary>
	/// Holds one load request's inputs, its raw data while in flight and its outcome; the pool
	/// thread that reads and the thread that builds the value both use it.
	/// </summary>
	public abstract class FileResult {
		System.Reflection.ConstructorInfo constructor;
		FileType type;
		string location;
		protected object value;
		string name;
		FileLoadedDelegate onLoad;
		FileErrorDelegate onError;
		bool loaded = false;
		Exception error = null;
		object intermediateValue;

		public FileResult(ConstructorInfo constructor, FileType type, string location, string name, FileLoadedDelegate onLoad, FileErrorDelegate onError) : this() {
			this.type = type;
			this.location = location;
			this.name = name;
			this.onLoad = onLoad;
			this.onError = onError;
			this.constructor = constructor;
		}

		/// <summary>
		/// Stores the built value; Value exposes it only once Loaded is also true.
		/// </summary>
		internal void SetValue(object v) {
			this.value = v;
		}

		/// <summary>Gets the specified file result's type.</summary>
		public FileType Type {
			get { return type; }
			set { type = value; }
		}
		/// <summary>Gets the specified file result's name, which may be null.</summary>
		public string Name {
			get { return name; }
			set { name = value; }
		}
		/// <summary>Gets the specified file result's full location.</summary>
		public string Location {
			get { return location; }
			set { location = value; }
		}
		/// <summary>Gets whether or not the value has been processed and is available. Returns true if it has been loaded.</summary>
		public bool Loaded {
			get { return loaded; }
			internal set { loaded = value; }
		}
		/// <summary>Gets the event fired when this file is loaded.</summary>
		internal FileLoadedDelegate OnLoad {
			get { return onLoad; }
			set { onLoad = value; }
		}
		/// <summary>Gets the event fired when an error occurs.</summary>
		internal FileErrorDelegate OnError {
			get { return onError; }
			set { onError = value; }
		}
		/// <summary>Gets the constructor to create the FileResult's value.</summary>
		public ConstructorInfo Constructor {
			get { return constructor; }
		}
		/// <summary>Gets the error during loading, which can be null.</summary>
		public Exception Error {
			get { return error; }
			set { error = value; }
		}

		public FileResult() {
		}

		/// <summary>
		/// Carries the raw reader output (bytes, string, image, audio or gif) from the pool thread
		/// to FileLoaded, which then clears it.
		/// </summary>
		internal object IntermediateValue {
			get { return intermediateValue; }
			set { intermediateValue = value; }
		}
	}

	public class FileResult<T> : FileResult where T : class, IFileResult {
		/// <summary>Creates a file load request with the given parameters</summary>
		public FileResult(ConstructorInfo constructor, FileType type, string location, string name, FileLoadedDelegate onLoad, FileErrorDelegate onError) : base(constructor, type, location, name, onLoad, onError) {}

		/// <summary>Creates an instance of this file using the setup constructor.</summary>
		public T InvokeConstructor(params object[] args) {
			// Uses the constructor picked in Load; the as-cast yields null if the built object is
			// not a T.
			return Constructor.Invoke(args) as T;
		}

		/// <summary>Gets the loaded value, or null if this file has not been loaded yet.</summary>
		public T Value {
			// Also null after a failed load, since Loaded is never set in that case.
			get {
				if (!this.Loaded) return null;
				return value as T;
			}
		}
	}
}
