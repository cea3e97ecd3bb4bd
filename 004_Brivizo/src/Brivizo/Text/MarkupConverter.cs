/*
 * Turns a range of a string into another text format. Convert walks the characters once, copies
 * runs of plain text through AppendTextFragment, and hands each line break and each '\x06' style
 * code it can parse to the subclass hooks. When HasColorTable is true it first gathers the
 * distinct colors, so hooks can refer to a color by its position in that list. The same colors
 * list, default-color flag and input range go to every hook.
 */
using System;
using System.Collections.Generic;

using Brivizo.Gui;

namespace Brivizo.Text
{
    /// <summary>
    /// Template for converting text with inline style codes: Convert drives the scan and subclasses
    /// emit the output format through the abstract hooks, called in order Header, ColorTable (only
    /// when HasColorTable), BeginBody, Newline/OpenMarkup per code, EndBody, Footer.
    /// </summary>
    public abstract class MarkupConverter
    {
        /// <summary>
        /// When false, Convert skips Markup.ReadAll and ColorTable, and every hook receives a null
        /// colors list.
        /// </summary>
        protected abstract bool HasColorTable { get; }

        /// <summary>
        /// Copies length characters from index unchanged; overrides use it to escape characters
        /// that are special in their format.
        /// </summary>
        public virtual void AppendTextFragment(System.Text.StringBuilder cpy, string str, int index, int length)
        {
            if (str == null)
                throw new ArgumentNullException(nameof(str), "String provided to " + nameof(MarkupConverter) + "." + nameof(AppendTextFragment) + " can't be null");

            cpy.Append(str, index, length);
        }

        public string Convert(string str, Formatting formatting = null, TextAlign align = null)
        {
            if (str == null)
                throw new ArgumentNullException(nameof(str), "String provided to " + nameof(MarkupConverter) + "." + nameof(Convert) + " can't be null");

            return Convert(str, 0, str.Length, formatting, align);
        }

        /// <summary>
        /// Only the range from index for length characters is scanned, but hooks also receive the
        /// whole string and the range.
        /// </summary>
        public string Convert(string str, int index, int length, Formatting formatting = null, TextAlign align = null)
        {
            if (str == null)
                throw new ArgumentNullException(nameof(str), "String provided to " + nameof(MarkupConverter) + "." + nameof(Convert) + " can't be null");

            var cpy = new System.Text.StringBuilder(str.Length);
            Header(cpy, str, index, length, formatting, align);
            // True only when formatting carries a color value; that default color then takes
            // position 0 of the color list.
            var hasDefaultColor = formatting != null && formatting.Color is object;

            List<Color> colors = null;
            if (HasColorTable)
            {
                var markups = Markup.ReadAll(str, index, length);
                colors = new List<Color>();

                if (hasDefaultColor)
                    colors.Add(formatting.Color.Value);

                // Colors are added in order of first use and without duplicates, so a color's list
                // position stays fixed for the whole conversion; color codes with no color value
                // are left out.
                foreach (var markup in markups)
                    if (markup.IsColor)
                        if (markup.Color != null)
                            if (!colors.Contains(markup.Color.Value))
                                colors.Add(markup.Color.Value);

                ColorTable(colors, hasDefaultColor, cpy, str, index, length, formatting, align);
            }

            BeginBody(colors, hasDefaultColor, cpy, str, index, length, formatting, align);
            // start marks the first character not yet written; each break or code flushes the
            // pending run before its hook runs.
            var start = index;
            var end = index + length;
            for (int i = index; i < end; i++)
            {
                if (str[i] == '\n')
                {
                    if (i - start > 0)
                        AppendTextFragment(cpy, str, start, i - start);

                    Newline(ref i, 1, colors, hasDefaultColor, cpy, str, index, length, formatting, align);
                    start = i + 1;
                }
                else if (str[i] == '\r')
                {
                    if (i - start > 0)
                        AppendTextFragment(cpy, str, start, i - start);

                    // Any '\r' is reported with length 2 before the next character is checked; a
                    // following '\n' is then skipped, so "\r\n" gives one Newline call.
                    Newline(ref i, 2, colors, hasDefaultColor, cpy, str, index, length, formatting, align);

                    if (i + 1 < end)
                        if (str[i + 1] == '\n')
                            i++;

                    start = i + 1;
                }
                else if (str[i] == '\x06')
                {
                    // If Read returns null, the '\x06' is not treated as a code and stays in the
                    // pending text run.
                    var markup = Markup.Read(str, i);
                    if (markup != null)
                    {
                        if (i - start > 0)
                            AppendTextFragment(cpy, str, start, i - start);

                        OpenMarkup(ref i, markup, colors, hasDefaultColor, cpy, str, index, length, formatting, align);
                        // Skips the rest of the code so the loop's increment lands just past it: a
                        // 6-character code at i = 10 moves i to 15 and start to 16, and scanning
                        // resumes at 16. Any change the hook made to i is kept and added to.
                        i += markup.Length - 1;
                        start = i + 1;
                    }
                }
            }
            // Flushes the text after the last break or code, or the whole range when it has
            // neither.
            if (end - start > 0)
                AppendTextFragment(cpy, str, start, end - start);

            EndBody(colors, hasDefaultColor, cpy, str, index, length, formatting, align);
            Footer(colors, hasDefaultColor, cpy, str, index, length, formatting, align);

            return cpy.ToString();
        }

        protected abstract void Header(System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align);
        protected abstract void ColorTable(List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align);
        protected abstract void BeginBody(List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align);
        protected abstract void Newline(ref int i, int newlineLength, List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align);
        protected abstract void OpenMarkup(ref int i, MarkupTag markup, List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align);
        protected abstract void EndBody(List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align);
        protected abstract void Footer(List<Color> colors, bool hasDefaultColor, System.Text.StringBuilder cpy, string str, int index, int length, Formatting formatting, TextAlign align);
    }
}
