/*
 * Checks the text helpers: markup codes built from caret notation and turned into plain text, HTML
 * and RTF; HTML read back into codes; word splitting; a regex wrapper with a global cursor; and
 * UTF-8 and MD5 on binary data.
 */
using System.Linq;
using Brivizo.Text;
using Xunit;

namespace Brivizo.Tests.Common
{
	public class TextTests
	{
		[Fact]
		public void MarkupCodesBuildStripAndExport()
		{
			// ToCode turns the ^m sequences into internal codes. ToText turns them back, so the
			// round trip must give the source string exactly.
			var text = Markup.ToCode("plain ^mbbold^mB ^mcFF0000FFred^mC");
			Assert.Equal("plain bold red", Markup.Remove(text));
			// "plain bold red" has 14 characters, and the markup adds nothing to that count.
			Assert.Equal(14, Markup.NoMarkupLength(text));
			// Index 6 is where the bold code starts, right after "plain ".
			Assert.Equal(MarkupType.Bold, Markup.Read(text, 6).Type);
			Assert.Equal("plain ^mbbold^mB ^mcFF0000FFred^mC", Markup.ToText(text));

			var html = Markup.ToHtml(text);
			Assert.Contains("<b>bold</b>", html);
			Assert.Contains("#FF0000", html);
			Assert.Contains("\\b bold", Markup.ToRtf(text));
		}

		[Fact]
		public void LocalizableHtmlComesBackAsBuilderCodes()
		{
			var codes = Markup.FromLocalizableHtml("a <b>b</b> <span style=\"color:#00ff00\">c</span> &lt;");
			Assert.Equal("a b c <", Markup.Remove(Markup.ToCode(codes)));
			Assert.Contains("^mc00FF00FF", codes);
		}

		[Fact]
		public void WordsSplitKeepsMarkupInsideWords()
		{
			// The bold marker sits directly before "two" with no space, so it stays inside that
			// word and does not become a token of its own.
			var words = Words.Split("one " + Markup.Bold() + "two\nthree");
			Assert.Equal(new[] { WordType.Word, WordType.Whitespace, WordType.Word, WordType.Newline, WordType.Word },
				words.Select(w => w.Type).ToArray());
			Assert.Equal("two", Markup.Remove(words[2].Value));
			// Null input gives an empty result rather than an exception.
			Assert.Empty(Words.Split(null));
		}

		[Fact]
		public void GlobalRegexWalksMatchesAndReplaces()
		{
			var regex = new Regex("[0-9]+", RegexFlags.Global);
			// With the global flag, each Exec starts searching at LastIndex and moves it to the
			// end of the match, so after "12" it is 3. A failed search resets it to 0.
			Assert.Equal("12", regex.Exec("a12b345").Value);
			Assert.Equal(3, regex.LastIndex);
			Assert.Equal("345", regex.Exec("a12b345").Value);
			Assert.False(regex.Exec("a12b345").Success);
			Assert.Equal(0, regex.LastIndex);
			Assert.Equal("a<12>b<345>", regex.Replace("a12b345", m => "<" + m.Value + ">"));
			Assert.Equal("ab", regex.Remove("a12b345"));
		}

		[Fact]
		public void Utf8AndMd5WorkOnBinaryData()
		{
			var data = UTF8.ToBinaryData("h\u00e9");
			// é takes two bytes in UTF-8, so "h" plus "é" is 3 bytes.
			Assert.Equal(3, data.Length);
			Assert.Equal("h\u00e9", UTF8.FromBinaryData(data));
			// The digest comes back as lowercase hex.
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5.Hash("abc"));
		}
	}
}
