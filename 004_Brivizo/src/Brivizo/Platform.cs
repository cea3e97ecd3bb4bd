using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Brivizo
{
	/// <summary>
	/// Paths, storage folders and facts about the platform the engine runs on (.NET and Mono).
	/// </summary>
	public static class Platform
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();

		/// <summary>
		/// The separator of this platform's file paths.
		/// </summary>
		public static string PathSeparator { get { return Path.DirectorySeparatorChar.ToString(); } }

		/// <summary>
		/// Time since the engine started.
		/// </summary>
		public static TimeSpan Time { get { return clock.Elapsed; } }

		/// <summary>
		/// The folder that holds the application's files; relative content paths start here.
		/// </summary>
		public static string AppContentPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }

		/// <summary>
		/// The name of the operating system: "Windows", "Mac OS X" or "Linux".
		/// </summary>
		public static string OS
		{
			get
			{
				switch (Environment.OSVersion.Platform)
				{
					case PlatformID.Win32NT:
					case PlatformID.Win32S:
					case PlatformID.Win32Windows:
					case PlatformID.WinCE:
						return "Windows";
					case PlatformID.MacOSX:
						return "Mac OS X";
					default:
						return Directory.Exists("/System/Library") ? "Mac OS X" : "Linux";
				}
			}
		}

		public static bool IsPathRooted(string path)
		{
			return Path.IsPathRooted(path);
		}

		public static string GetFullPath(string path)
		{
			return Path.GetFullPath(NormalizePath(path));
		}

		public static string CombinePaths(string first, string second)
		{
			return Path.Combine(NormalizePath(first), NormalizePath(second));
		}

		/// <summary>
		/// Turns both slash kinds into this platform's separator.
		/// </summary>
		public static string NormalizePath(string path)
		{
			return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
		}

		public static string GetDirectory(string path)
		{
			return Path.GetDirectoryName(NormalizePath(path));
		}

		public static string GetFileName(string path)
		{
			return Path.GetFileName(NormalizePath(path));
		}

		public static string GetFileNameWithoutExtension(string path)
		{
			return Path.GetFileNameWithoutExtension(NormalizePath(path));
		}

		/// <summary>
		/// The extension without its dot, or an empty string.
		/// </summary>
		public static string GetExtension(string path)
		{
			return Path.GetExtension(NormalizePath(path)).TrimStart('.');
		}

		/// <summary>
		/// The per-user folder for the application's saved data, created when missing.
		/// </summary>
		public static string GetStoragePath(string preferredDirectoryName)
		{
			var root = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			if (string.IsNullOrEmpty(root))
				root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
			var path = Path.Combine(root, preferredDirectoryName);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string GetStoragePath(string preferredDirectoryName, string file)
		{
			return Path.Combine(GetStoragePath(preferredDirectoryName), NormalizePath(file));
		}

		/// <summary>
		/// The storage folder named after the running program.
		/// </summary>
		public static string GetStoragePath()
		{
			var entry = Assembly.GetEntryAssembly();
			return GetStoragePath(entry != null ? entry.GetName().Name : "Brivizo");
		}

		/// <summary>
		/// Resolves a path against a base path into an absolute one: "." and ".." parts are applied,
		/// empty parts dropped, and the parts joined with the separator, which also leads the result.
		/// </summary>
		public static string MakeNonRelativePath(string basePath, string path, string separator)
		{
			var parts = new List<string>();
			var full = path.StartsWith("/") || path.StartsWith("\\") ? path : basePath + "/" + path;
			foreach (var part in full.Split('/', '\\'))
			{
				if (part.Length == 0 || part == ".")
					continue;
				if (part == "..")
				{
					if (parts.Count > 0)
						parts.RemoveAt(parts.Count - 1);
					continue;
				}
				parts.Add(part);
			}
			return separator + string.Join(separator, parts);
		}

		/// <summary>
		/// The assemblies loaded into the program.
		/// </summary>
		public static IEnumerable<Assembly> GetAssemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies();
		}

		/// <summary>
		/// Opens a web address in the user's browser.
		/// </summary>
		public static bool OpenUrl(string url, bool throwOnError)
		{
			try
			{
				var opener = OS == "Windows" ? url : OS == "Mac OS X" ? "open" : "xdg-open";
				var info = OS == "Windows" ? new ProcessStartInfo(opener) : new ProcessStartInfo(opener, "\"" + url + "\"");
				info.UseShellExecute = OS == "Windows";
				Process.Start(info);
				return true;
			}
			catch (Exception)
			{
				if (throwOnError)
					throw;
				return false;
			}
		}
	}
}
