/*
 * Renders style-coded text as an RTF document. Header opens the group, ColorTable writes every
 * color Convert collected, and BeginBody sets alignment and base formatting. Style codes become
 * RTF control words that switch attributes on or off. Unlike the HTML converter it keeps no state
 * between hooks, and it refers to colors by their position in the color table.
 */
using System;
using System.Collections.Generic;

using Brivizo.Gui;

namespace Brivizo.Text
{
    public class MarkupRtfConverter : MarkupConverter
    {
        /// <summary>
        /// The backslash is replaced first; otherwise the backslashes added before '{' and '}'
        /// would be doubled again.
        /// </summary>
        private static readonly char[] escapedCharacters = new char[] { '\\', '{', '}' };
        private static readonly List<string> escapeSequencesFrom = new List<string>() { "\\", "{", "}" };
        private static readonly List<string> escapeSequencesTo = new List<string>() { "\\\\", "\\{", "\\}" };

        /// <summary>
        /// RTF \fs takes half-points, so the size is doubled and rounded: 12 pt becomes 24.
        /// </summary>
        private string SizeToRtf(double size)
        {
            var halfpoints = Calc.Round( size / 0.5 );
            return halfpoints.ToStringInvariant();
        }

        protected override bool HasColorTable { get { return true; } }

        public override void AppendTextFragment(System.Text.StringBuilder cpy, string str, int index, int length)
        {
            if (str == null)
                throw new ArgumentNullException(nameof(str), "String provided to " + nameof(MarkupRtfConverter) + "." + nameof(AppendTextFragment) + " can't be null");

            if (str.IndexOfAny(escapedCharacters, index, length) >= 0)
            {
                str = str.Substring(index, length); // Only required for .Replace below
                for (int i = 0; i < escapeSequencesFrom.Count; i++)
                    str = str.Replace(escapeSequencesFrom[i], escapeSequencesTo[i]);

                cpy.Append(str);
            }
            else
            {
                base.AppendTextFragment(cpy, str, index, length);
            }
        }

        protected override void Header(System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align)
        {
            cpy.AppendLine("{\\rtf1\\ansi\\deff0");
        }

        protected override void ColorTable(List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align)
        {
            // The empty entry before the first ';' is table slot 0, the automatic color, so list
            // position n is written as \cf(n+1); a default color, placed first, becomes slot 1.
            cpy.Append("{\\colortbl ;");
            foreach (var color in colors)
                cpy.AppendFormat("\\red{0}\\green{1}\\blue{2};", color.R, color.G, color.B);
            cpy.AppendLine("}");
        }

        protected override void BeginBody(List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align)
        {
            if (align != null)
                switch (align.Horizontal)
                {
                    case HAlign.Left: cpy.Append("\\ql "); break;
                    case HAlign.Center: cpy.Append("\\qc "); break;
                    case HAlign.Right: cpy.Append("\\qr "); break;
                }
            if (formatting != null)
            {
                if (formatting.Bold)
                    cpy.Append("\\b ");
                if (formatting.Italic)
                    cpy.Append("\\i ");
                if (formatting.Underline)
                    cpy.Append("\\ul ");
                cpy.AppendFormat("\\fs{0} ", SizeToRtf(formatting.Size));
                // \cf1 selects the default color that Convert placed first in the list; \cf0 keeps
                // the automatic color.
                cpy.Append(hasDefaultColor ? "\\cf1 " : "\\cf0 ");
            }
        }

        protected override void Newline(ref int i, int newlineLength, List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align)
        {
            // Each break, including "\r\n", becomes one \line inside the same paragraph.
            cpy.Append("\\line ");
        }

        protected override void OpenMarkup(ref int i, MarkupTag markup, List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align)
        {
            // ResetAll restores the base formatting rather than clearing it; with no base
            // formatting it restores the plain character defaults.
            if (markup.ResetAll)
            {
                // \plain resets character formatting to the RTF defaults; in both branches the
                // color is set by the line after this if.
                if (formatting == null)
                    cpy.Append("\\plain ");
                else
                {
                    cpy.Append(formatting.Bold ? "\\b " : "\\b0 ");
                    cpy.Append(formatting.Italic ? "\\i " : "\\i0 ");
                    cpy.Append(formatting.Underline ? "\\ul " : "\\ulnone ");
                    cpy.AppendFormat("\\fs{0} ", SizeToRtf(formatting.Size));
                }
                cpy.Append(hasDefaultColor ? "\\cf1 " : "\\cf0 ");
            }
            else
            {
                // Each named style is switched on, or off for a Reset code, so a code that names
                // several styles writes one control word per style.
                if (markup.Bold)
                    cpy.Append(markup.Reset ? "\\b0 " : "\\b ");
                if (markup.Italic)
                    cpy.Append(markup.Reset ? "\\i0 " : "\\i ");
                if (markup.Underline)
                    cpy.Append(markup.Reset ? "\\ulnone " : "\\ul ");
                // A color reset returns to the default color slot; otherwise the color's table
                // position is looked up, so with list [red, blue] a blue code writes \cf2.
                if (markup.IsColor)
                    if ( markup.Color.HasValue || markup.Reset )
                        cpy.AppendFormat("\\cf{0} ", markup.Reset ? (hasDefaultColor ? 1 : 0) : colors.IndexOf(markup.Color.Value) + 1);
                // A size reset needs base formatting to fall back to and is skipped without it; a
                // size code of zero or less is ignored.
                if (markup.IsSize)
                    if ( markup.Reset ? formatting != null : markup.Size > 0 )
                        cpy.AppendFormat("\\fs{0} ", SizeToRtf(markup.Reset ? formatting.Size : markup.Size));
            }
        }

        protected override void EndBody(List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align)
        {
        }

        protected override void Footer(List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align)
        {
            // Non-left alignment ends the paragraph with \par before the closing brace that
            // matches the one Header opened.
            if (align != null && align.Horizontal != HAlign.Left)
                cpy.AppendLine("\\par");
            cpy.Append("}");
        }
    }
}
