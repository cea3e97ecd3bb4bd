/*
 * Displays text through a ScreenString and lets the user select and copy it with the mouse and
 * keyboard. Layout runs in two steps: LayoutSelf hands the font to the ScreenString, wraps it and,
 * when auto-sizing, resizes the widget to the measured text plus padding; PostLayout then sets the
 * string's maximum width and height from the result. Mouse presses and drags turn positions inside
 * the padding into character indices on a TextSelection, which RenderSelf passes to the draw call.
 * Wrapping takes effect only when the label is multi-line and its width is not auto-sized, while a
 * separate flag keeps the requested wrap setting so it can be restored.
 */
using System;
using System.Collections.Generic;
using Brivizo;
using Brivizo.Gui;
using Brivizo.Gui.Documentation;
using Brivizo.Text;

namespace Brivizo.Gui
{
	[Widget]
	public class Label : Widget
	{
		private MultiFont font;
		private string fontName;
		private bool stroke;

		/// <summary>
		/// Holds the text, formatting, wrap state and size limits; most text properties below read
		/// and write straight through to it.
		/// </summary>
		protected ScreenString wrapped;

		private TextSelection _selection;
		/// <summary>
		/// Removing the handler before adding it keeps a selection that is assigned again from
		/// raising SelectionChanged twice per change. The setter also raises SelectionChanged once
		/// right away, so subclasses see the new selection at once.
		/// </summary>
		protected TextSelection selection
		{
			get { return _selection; }
			set
			{
				if (_selection != value)
				{
					_selection = value;

					_selection.OnChange -= this._SelectionChanged;
					_selection.OnChange += this._SelectionChanged;

					this._SelectionChanged(value);
				}
			}
		}

		private bool canSelect;
		private Color? selectionColor;
		protected bool selecting;
		protected static readonly char[] newLineChars = new char[] { '\r', '\n' };

		private Color topColor = Color.White, bottomColor = Color.White;
		private Color strokeTopColor = Color.Black, strokeBottomColor = Color.Black;
		private ImplicitEnum<AutoSizing> autoSize = AutoSizing.Both;
		/// <summary>
		/// The wrap setting the user asked for, kept even while AutoSize or MultiLine stop the
		/// ScreenString from wrapping, so that AutoSize and MultiLine can restore it later.
		/// </summary>
		private bool _wrapped = true;
		private TextAlign textAlign = TextAlign.TopLeft;
		private bool multiLine = true;

		public static Color DefaultSelectionColor { get; set; }

		static Label()
		{
			// A light blue scaled by 0.8, used whenever an instance has no SelectionColor of its
			// own.
			DefaultSelectionColor = new Color(173, 214, 255, 255) * 0.8;
		}

		public Label(IWidget parent) : base(parent)
		{
			this.CanFocus = true;
			this.CanCaptureKeys = true;

			// The wrap flag uses the same rule as AutoSize: with the default AutoSizing.Both it is
			// false, so a new label does not wrap even though _wrapped starts true.
			this.wrapped = new ScreenString(null, 14, null, (this.autoSize.Value == AutoSizing.None || this.autoSize.Value == AutoSizing.Height) && this.multiLine, 1, this.Kerning);
			this._selection = new TextSelection(this.wrapped);
			this.selection.OnChange += this._SelectionChanged;

			// Starts at -1 rather than 0; RenderSelf passes it to the draw call together with
			// VisibleTextStart.
			this.VisibleTextLength = -1;
		}

		/// <summary>
		/// Events from any selection other than the current one are ignored, so a selection that
		/// has been replaced no longer raises SelectionChanged.
		/// </summary>
		private void _SelectionChanged(TextSelection selection)
		{
			if (this.selection == selection)
			{
                this.SelectionChanged();
			}
		}

		protected virtual void SelectionChanged()
		{

		}

		protected override bool CaptureKey(KeyCaptureEvent e, CaptureKeyHandler handler)
		{
			// Claims the C key only while there is a non-empty selection to copy; otherwise the
			// base class decides.
			if (this.CanSelect && this.HasFocus && this.selection.Length > 0 && e.VirtualKey == Key.C)
			{
				return true;
			}
			else
			{
				return base.CaptureKey(e, handler);
			}
		}

		protected override void KeyDown(GuiEvent e, KeyEventHandler handler)
		{
			base.KeyDown(e, handler);
			if (e.PreventDefault)
				return;
		}

		protected override string Copy(bool cut, CopyHandler handler)
		{
			// A result from the base class takes priority over the label's own selection.
			if (this.HasFocus)
			{
				var result = base.Copy(cut, handler);
				if (result != null)
					return result;
			}

			if (this.CanSelect && this.HasFocus && this.selection.Length > 0)
			{
				// With markup on, the clipboard is filled directly with plain text (markup
				// removed), RTF and HTML, all built from the formatting at the selection start;
				// the method then reaches the final return and gives null.
				if (AllowMarkup)
				{
					string selectionText = selection.Text;
					Clipboard.SetText(Markup.Remove(selectionText), Markup.ToRtf(selectionText, wrapped.FormattingAtIndex(selection.Start), Align), Markup.ToHtml(selectionText, wrapped.FormattingAtIndex(selection.Start), Align));
				}
				else
				{
					return selection.Text;
				}
			}

			return null;
		}

		protected override void MouseDown(GuiEvent e, MouseButtonHandler handler)
		{
			base.MouseDown(e, handler);

			if (e.PreventDefault) return;

			if (this.CanSelect)
			{
				if (e.Button.Type == ButtonTypes.MouseLeft)
				{
					this.selecting = true;

					// Both ends are set to the same index, so a press starts an empty selection at
					// the clicked character. Padding is subtracted because the text is drawn
					// inside TextBounds, not at the widget's corner.
					this.selection.InitialIndex = this.wrapped.IndexFromPosition(new Vector2(e.X - this.Padding.Left, e.Y - this.Padding.Top), this.Align);
					this.selection.FinalIndex = this.wrapped.IndexFromPosition(new Vector2(e.X - this.Padding.Left, e.Y - this.Padding.Top), this.Align);
				}
			}
		}

		protected override void MouseHoldDown(GuiEvent e, MouseButtonHandler handler)
		{
			base.MouseHoldDown(e, handler);

			if (e.PreventDefault) return;

			if (this.CanSelect)
			{
				if (e.Button.Type == ButtonTypes.MouseLeft)
				{
					// Only the final end follows the drag; the start stays where the press
					// happened.
					this.selection.FinalIndex = this.wrapped.IndexFromPosition(new Vector2(e.X - this.Padding.Left, e.Y - this.Padding.Top), this.Align);
				}
			}
		}

		protected override void MouseUp(GuiEvent e, MouseButtonHandler handler)
		{
			base.MouseUp(e, handler);

			if (e.PreventDefault) return;

			this.selecting = false;
		}

		protected override void Focus(bool value, FocusChangeHandler handler)
		{
			if (!value)
			{
				// Losing focus drops the selection, so a later copy finds nothing selected.
				this.selection.Clear();
			}

			base.Focus(value, handler);
		}

		protected virtual void Resize()
		{
			// Without a loaded font the text has no measured size, so each auto-sized dimension
			// shrinks to the padding alone.
			if (this.SpriteFont != null && this.SpriteFont.Loaded)
			{
				if (this.autoSize.Value == AutoSizing.Both)
				{
					this.Width = wrapped.Width + this.Padding.Horizontal;
					this.Height = wrapped.Height + this.Padding.Vertical;
				}
				else if (this.autoSize.Value == AutoSizing.Width)
				{
					this.Width = wrapped.Width + this.Padding.Horizontal;
				}
				else
				{
					this.Height = wrapped.Height + this.Padding.Vertical;
				}
			}
			else
			{
				if (this.autoSize.Value == AutoSizing.Both)
				{
					this.Width = this.Padding.Horizontal;
					this.Height = this.Padding.Vertical;
				}
				else if (this.autoSize.Value == AutoSizing.Width)
				{
					this.Width = this.Padding.Horizontal;
				}
				else
				{
					this.Height = this.Padding.Vertical;
				}
			}
		}

		public override void LayoutSelf(IGuiContext context)
		{
			base.LayoutSelf(context);

			// The font must be assigned before WordWrap so the text is measured with the current
			// font.
			this.wrapped.Font = this.SpriteFont;

			if (this.SpriteFont != null && this.SpriteFont.Loaded)
			{
				this.wrapped.WordWrap();
			}

			if (this.autoSize.Value != AutoSizing.None)
			{
				this.Resize();
			}
		}

		public override void PostLayout(IGuiContext context)
		{
			base.PostLayout(context);

			if (this.autoSize.Value != AutoSizing.None)
			{
				if (this.autoSize.Value == AutoSizing.Both)
				{
					// Each auto-sized dimension is limited to the text's own measured size; a
					// fixed dimension gets the widget size less padding, for example Width 200
					// with 10 horizontal padding gives MaxWidth 190.
					this.wrapped.MaxWidth = this.wrapped.Width;
					this.wrapped.MaxHeight = this.wrapped.Height;
				}
				else if (this.autoSize.Value == AutoSizing.Width)
				{
					this.wrapped.MaxWidth = this.wrapped.Width;
					this.wrapped.MaxHeight = this.Height - this.Padding.Vertical;
				}
				else
				{
					this.wrapped.MaxWidth = this.Width - this.Padding.Horizontal;
					this.wrapped.MaxHeight = this.wrapped.Height;
				}
			}
			else
			{
				this.wrapped.MaxWidth = this.Width - this.Padding.Horizontal;
				this.wrapped.MaxHeight = this.Height - this.Padding.Vertical;
			}
		}

		public override void RenderSelf(IGuiContext context)
		{
			base.RenderSelf(context);

			// Empty text or a font that is not yet loaded draws nothing beyond the base widget.
			if (!this.Text.IsEmpty() && SpriteFont != null && SpriteFont.Loaded)
			{
				wrapped.Draw(
					this.TextBounds.Location,
					this.topColor * this.Color,
					this.bottomColor * this.Color,
					this.stroke,
					this.strokeTopColor * this.Color,
					this.strokeBottomColor * this.Color,
					this.selection,
					this.SelectionColor,
					this.Align,
					this.VisibleTextStart,
					this.VisibleTextLength);
			}
		}

		public MultiFont SpriteFont
		{
			get
			{
				// Falls back to the content default font when no Font name has been set.
				return this.font ?? Content.DefaultFont;
			}
		}

		[GenerateDocs]
		public string Text
		{
			get
			{
				return wrapped.Value;
			}
			set
			{
				// A single-line label strips newlines from any text it is given.
				wrapped.Value = this.multiLine ? value : value.RemoveNewlines();
			}
		}

		[GenerateDocs]
		public TextSelection Selection
		{
			get { return selection; }
		}

		[GenerateDocs]
		public string Font
		{
			get { return fontName; }
			set
			{
				fontName = value;
				// The name is stored as given, and the font looked up for it is what SpriteFont
				// returns.
				font = Content.GetFont(fontName);
			}
		}
		[GenerateDocs]
		public Color FontColor
		{
			// Sets both gradient ends to one colour; the getter returns only the top colour.
			set
			{
				topColor = value;
				bottomColor = value;
			}
			get
			{
				return topColor;
			}
		}
		[GenerateDocs]
		public Color TopColor
		{
			get { return topColor; }
			set { topColor = value; }
		}
		[GenerateDocs]
		public Color BottomColor
		{
			get { return bottomColor; }
			set { bottomColor = value; }
		}
		[GenerateDocs]
		public Color StrokeColor
		{
			// Sets both ends of the outline gradient; the getter returns only the top one.
			set
			{
				strokeTopColor = value;
				strokeBottomColor = value;
			}
			get
			{
				return strokeTopColor;
			}
		}
		[GenerateDocs]
		public Color StrokeTopColor
		{
			get { return strokeTopColor; }
			set { strokeTopColor = value; }
		}
		[GenerateDocs]
		public Color StrokeBottomColor
		{
			get { return strokeBottomColor; }
			set { strokeBottomColor = value; }
		}
		[GenerateDocs]
		public double FontSize
		{
			get { return wrapped.Size; }
			set { wrapped.Size = value; }
		}
		[GenerateDocs]
		public bool Stroke
		{
			get { return stroke; }
			set { stroke = value; }
		}
		[GenerateDocs]
		public ImplicitEnum<AutoSizing> AutoSize
		{
			get { return autoSize; }
			set
			{
				autoSize = value;
				// Wrapping needs a fixed width: with None or Height the saved wrap request is
				// applied, while Width, Both or single-line turn it off without changing _wrapped.
				if (this.multiLine)
				{
					if (this.autoSize.Value == AutoSizing.None || this.autoSize.Value == AutoSizing.Height)
					{
						wrapped.Wrapped = this._wrapped;
					}
					else
					{
						wrapped.Wrapped = false;
					}
				}
				else
				{
					wrapped.Wrapped = false;
				}
			}
		}
		[GenerateDocs]
		public virtual bool WordWrapped
		{
			get
			{
				// Reports wrapping only when it is actually in effect: the string wraps, the width
				// is not auto-sized and the label is multi-line.
				if (wrapped.Wrapped && (this.autoSize.Value == AutoSizing.None || this.autoSize.Value == AutoSizing.Height))
					return this.multiLine;
				return false;
			}
			set
			{
				if (value)
				{
					if (this.autoSize.Value == AutoSizing.None || this.autoSize.Value == AutoSizing.Height)
					{
						if (this.multiLine)
							wrapped.Wrapped = true;
					}
					// The request is remembered even when it cannot be applied now, so a later
					// AutoSize or MultiLine change can turn wrapping on.
					_wrapped = true;
				}
				else
				{
					wrapped.Wrapped = false;
					_wrapped = false;
				}
			}
		}
		[GenerateDocs]
		public virtual bool MultiLine
		{
			get { return multiLine; }
			set
			{
				if (multiLine != value)
				{
					// The field is set first so that the Text assignment below already follows the
					// single-line rule.
					multiLine = value;

					if (!this.multiLine)
					{
						// Switching to single line keeps only the text before the first CR or LF;
						// for example "ab\ncd" becomes "ab".
						var index = this.Text.IndexOfAny(Label.newLineChars);
						if (index > -1)
						{
							this.Text = this.Text.Substring(0, index);
						}
					}

					if (this.multiLine)
					{
						if (this.autoSize.Value == AutoSizing.None || this.autoSize.Value == AutoSizing.Height)
						{
							wrapped.Wrapped = this._wrapped;
						}
						else
						{
							wrapped.Wrapped = false;
						}
					}
					else
					{
						wrapped.Wrapped = false;
					}
				}
			}
		}
		[GenerateDocs]
		public TextAlign Align
		{
			get { return textAlign; }
			set { textAlign = value; }
		}
		[GenerateDocs]
		public Padding Padding { get; set; }

		[GenerateDocs]
		public RectangleF TextBounds
		{
			get
			{
				return RectangleF.FromLTRB(
					this.DrawBounds.Left + this.Padding.Left,
					this.DrawBounds.Top + this.Padding.Top,
					this.DrawBounds.Right - this.Padding.Right,
					this.DrawBounds.Bottom - this.Padding.Bottom
					);
			}
		}
		[GenerateDocs]
		public bool Bold
		{
			get
			{
				return wrapped.Bold;
			}
			set
			{
				wrapped.Bold = value;
			}
		}
		[GenerateDocs]
		public bool Italic
		{
			get
			{
				return wrapped.Italic;
			}
			set
			{
				wrapped.Italic = value;
			}
		}
		[GenerateDocs]
		public bool Kerning
		{
			get;
			set;
		}
		[GenerateDocs]
		public bool AllowMarkup
		{
			get
			{
				return wrapped.AllowMarkup;
			}
			set
			{
				wrapped.AllowMarkup = value;
			}
		}
		[GenerateDocs]
		public Color? MultiplyColor
		{
			get
			{
				return wrapped.Color;
			}
			set
			{
				wrapped.Color = value;
			}
		}

		[GenerateDocs]
		public virtual bool CanSelect
		{
			// Selection also needs the widget to be focusable, because copying and clearing both
			// depend on focus.
			get { return this.canSelect && this.CanFocus; }
			set { this.canSelect = value; }
		}
		[GenerateDocs]
		public Color? SelectionColor
		{
			// Never yields null, since the fallback is the static default colour.
			get { return this.selectionColor.HasValue ? this.selectionColor.Value : Label.DefaultSelectionColor; }
			set { this.selectionColor = value; }
		}
		[GenerateDocs]
		public int VisibleTextStart { get; set; }
		[GenerateDocs]
		public int VisibleTextLength { get; set; }

		public ScreenString ScreenString
		{
			get { return this.wrapped; }
		}
	}
}
