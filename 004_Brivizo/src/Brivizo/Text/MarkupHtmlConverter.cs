/*
 * Renders style-coded text as HTML fragments. Plain text is escaped for '&', '<' and '>', breaks
 * become "<br>" or a chosen string, and style codes open and close <b>, <i>, <u>, <font> and
 * <span> tags. Base formatting and alignment wrap the whole output: BeginBody opens them and
 * Footer closes them in reverse. The private fields record which tags the codes have opened;
 * Header clears them and Footer closes whatever is still open, so one instance handles one
 * conversion at a time.
 */
using System;
using System.Globalization;

using Brivizo.Gui;
using System.Collections.Generic;

namespace Brivizo.Text
{
    public class MarkupHtmlConverter : MarkupConverter
    {
        /// <summary>
        /// Quick test for whether a fragment needs escaping at all; escapeSequencesFrom and
        /// escapeSequencesTo are paired by position.
        /// </summary>
        private static readonly char[] escapedCharacters = new char[] { '<', '&', '>' };
        private static readonly List<string> escapeSequencesFrom = new List<string>() { "&", "<", ">" };
        private static readonly List<string> escapeSequencesTo = new List<string>() { "&amp;", "&lt;", "&gt;" };

        /// <summary>
        /// When false, each break is written as NonBRNewlineStyle instead of "&lt;br&gt;".
        /// </summary>
        public bool ConvertNewlines = true;
        public string NonBRNewlineStyle = "\r\n";

        protected override bool HasColorTable { get { return false; } }

        /// <summary>
        /// Only style codes set these; the tags opened for the base formatting are handled through
        /// the formatting argument in BeginBody and Footer.
        /// </summary>
        private bool boldOpen;
        private bool italicOpen;
        private bool underlineOpen;
        private double? size;
        private Color? color;

        public override void AppendTextFragment(System.Text.StringBuilder cpy, string str, int index, int length)
        {
            if (str == null)
                throw new ArgumentNullException(nameof(str), "String provided to " + nameof(MarkupHtmlConverter) + "." + nameof(AppendTextFragment) + " can't be null");

            // Fragments that contain none of the three characters are copied without creating a
            // substring.
            if (str.IndexOfAny(escapedCharacters, index, length) >= 0)
            {
                str = str.Substring(index, length); // Only required for .Replace below
                // '&' must be replaced first; otherwise the '&' inside the "&lt;" and "&gt;" just
                // produced would be escaped again.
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
            // Clearing here lets a reused instance start each Convert with no tags open.
            boldOpen = italicOpen = underlineOpen = false;
            size = null;
            color = null;
        }

        protected override void ColorTable(List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align)
        {
        }

        protected override void BeginBody(List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align)
        {
            // Left alignment, like a null align, adds no wrapper; Footer closes the div under the
            // same two cases.
            if (align != null)
                switch (align.Horizontal)
                {
                    case HAlign.Center: cpy.Append("<div style=\"text-align: center\">"); break;
                    case HAlign.Right: cpy.Append("<div style=\"text-align: right\">"); break;
                }
            if (formatting != null)
            {
                if (formatting.Bold)
                    cpy.Append("<b>");
                if (formatting.Italic)
                    cpy.Append("<i>");
                if (formatting.Underline)
                    cpy.Append("<u>");
                // A font size tag is always opened when formatting is given; InvariantCulture
                // keeps a decimal point, so 10.5 gives "font-size: 10.5pt" in any locale.
                cpy.AppendFormat(CultureInfo.InvariantCulture, "<font style=\"font-size: {0}pt\">", formatting.Size);
                if (hasDefaultColor)
                    cpy.AppendFormat("<span style=\"color: #{0}\">", formatting.Color.Value.ToRGBHex());
            }
        }

        protected override void Newline(ref int i, int newlineLength, List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align)
        {
            // newlineLength is ignored, so "\r\n" and a lone '\n' each give one break.
            if (ConvertNewlines)
                cpy.Append("<br>");
            else
                cpy.Append(NonBRNewlineStyle);
        }

        protected override void OpenMarkup(ref int i, MarkupTag markup, List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align)
        {
            // ResetAll closes every tag opened by codes, innermost first, but leaves the base
            // formatting from BeginBody open.
            if (markup.ResetAll)
            {
                if (color != null)
                {
                    cpy.Append("</span>");
                    color = null;
                }
                if (size != null)
                {
                    cpy.Append("</font>");
                    size = null;
                }
                if (underlineOpen)
                {
                    cpy.Append("</u>");
                    underlineOpen = false;
                }
                if (italicOpen)
                {
                    cpy.Append("</i>");
                    italicOpen = false;
                }
                if (boldOpen)
                {
                    cpy.Append("</b>");
                    boldOpen = false;
                }
            }
            else if (!markup.Reset)
            {
                // Opening codes skip tags that are already open, so repeated bold codes yield a
                // single <b>.
                if (markup.Bold)
                    if ( !boldOpen )
                    {
                        cpy.Append("<b>");
                        boldOpen = true;
                    }
                if (markup.Italic)
                    if ( !italicOpen )
                    {
                        cpy.Append("<i>");
                        italicOpen = true;
                    }
                if (markup.Underline)
                    if ( !underlineOpen )
                    {
                        cpy.Append("<u>");
                        underlineOpen = true;
                    }
                // A size code replaces the current size: going from 12 to 14 writes "</font>" and
                // then a 14pt font tag, while a second 14 writes nothing. Sizes of zero or less
                // are ignored.
                if (markup.IsSize)
                    if (markup.Size > 0)
                        if ( size != markup.Size )
                        {
                            if ( size != null )
                                cpy.Append( "</font>" );
                            cpy.AppendFormat(CultureInfo.InvariantCulture, "<font style=\"font-size: {0}pt\">", markup.Size);
                            size = markup.Size;
                        }
                // Color works like size: a different color closes the open span before opening a
                // new one, and a code without a color value does nothing.
                if (markup.IsColor)
                    if (markup.Color != null)
                        if ( color != markup.Color )
                        {
                            if ( color != null )
                                cpy.Append( "</span>" );
                            cpy.AppendFormat("<span style=\"color: #{0}\">", markup.Color.Value.ToRGBHex());
                            color = markup.Color;
                        }
            }
            else
            {
                // A Reset code closes only the tags it names, and only if a code opened them.
                if (markup.Bold)
                    if ( boldOpen )
                    {
                        cpy.Append("</b>");
                        boldOpen = false;
                    }
                if (markup.Italic)
                    if ( italicOpen )
                    {
                        cpy.Append("</i>");
                        italicOpen = false;
                    }
                if (markup.Underline)
                    if ( underlineOpen )
                    {
                        cpy.Append("</u>");
                        underlineOpen = false;
                    }
                // Size and color resets close the open tag whatever size or color the reset code
                // holds.
                if (markup.IsSize)
                    if ( size != null )
                    {
                        cpy.Append("</font>");
                        size = null;
                    }
                if (markup.IsColor)
                    if ( color != null )
                    {
                        cpy.Append( "</span>" );
                        color = null;
                    }
            }
        }

        protected override void EndBody(List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align)
        {
        }

        protected override void Footer(List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align)
        {
            // Closes tags left open by codes in the same order ResetAll uses, then the base tags,
            // then the alignment div.
            if ( color != null )
            {
                cpy.Append( "</span>" );
                color = null;
            }
            if ( size != null )
            {
                cpy.Append( "</font>" );
                size = null;
            }
            if ( underlineOpen )
            {
                cpy.Append( "</u>" );
                underlineOpen = false;
            }
            if ( italicOpen )
            {
                cpy.Append( "</i>" );
                italicOpen = false;
            }
            if ( boldOpen )
            {
                cpy.Append( "</b>" );
                boldOpen = false;
            }

            if (formatting != null)
            {
                // Closes span, font, u, i and b, the reverse of the order BeginBody opened them.
                if (hasDefaultColor)
                    cpy.Append("</span>");
                cpy.Append("</font>");
                if (formatting.Underline)
                    cpy.Append("</u>");
                if (formatting.Italic)
                    cpy.Append("</i>");
                if (formatting.Bold)
                    cpy.Append("</b>");
            }
            if (align != null)
                switch (align.Horizontal)
                {
                    case HAlign.Center:
                    case HAlign.Right:
                        cpy.Append("</div>");
                        break;
                }
        }
    }
}
