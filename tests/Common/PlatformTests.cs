/*
 * Checks command-line splitting and the path helpers, which must give the same results whatever
 * the platform's separator is.
 */
using System.IO;
using Xunit;

namespace Brivizo.Tests.Common
{
	public class PlatformTests
	{
		[Fact]
		public void CommandLineSplitsQuotedArguments()
		{
			var args = CommandLineArguments.Parse("-chunksize 64 \"a b\" c\\d");
			Assert.Equal(new[] { "-chunksize", "64", "a b", "c\\d" }, args.ToArray());
			// With true, the backslash escapes the quote, giving e"f. With false, the backslash
			// stays literal, the quote after it closes the first argument as e\, and the unmatched
			// final quote is kept as text in f".
			Assert.Equal(new[] { "e\"f" }, CommandLineArguments.Parse(true, "\"e\\\"f\"").ToArray());
			Assert.Equal(new[] { "e\\", "f\"" }, CommandLineArguments.Parse(false, "\"e\\\"f\"").ToArray());
			Assert.Empty(CommandLineArguments.Parse(""));
		}

		[Fact]
		public void PathsAreNormalizedAndResolved()
		{
			var sep = Platform.PathSeparator;
			Assert.Equal("a" + sep + "b" + sep + "c", Platform.NormalizePath("a\\b/c"));
			Assert.Equal("png", Platform.GetExtension("dir/pic.png"));
			Assert.Equal("pic", Platform.GetFileNameWithoutExtension("dir\\pic.png"));
			// The empty root plus a/./b/../c/ drops the ".", lets ".." remove b, trims the
			// trailing slash and roots the result with the given separator.
			Assert.Equal("/a/c", Platform.MakeNonRelativePath("", "a/./b/../c/", "/"));
			Assert.Equal("/root/x", Platform.MakeNonRelativePath("root", "x", "/"));
			// ".." at the root stops at the root instead of climbing above it.
			Assert.Equal("/", Platform.MakeNonRelativePath("", "..", "/"));
			// The folder must exist right after the call, so GetStoragePath creates it when it is
			// absent.
			Assert.True(Directory.Exists(Platform.GetStoragePath("BrivizoTests")));
		}
	}
}
