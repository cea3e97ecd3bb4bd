/*
 * Shows a fixed 200 by 50 rectangle with a bold, centered "Hello world!" label filling it. Layout
 * sets the rectangle's size and colors first, because the label's size is copied from them. Then
 * it configures the label between the label's Layout and PostLayout calls, and closes with the
 * rectangle's PostLayout. Render runs the label's confirm, begin, render and post-render steps
 * inside the rectangle's own pass.
 */
using Brivizo;
using Brivizo.Gui;
using Brivizo.GuiLibrary;
using LoreFinderInterface;

namespace LoreFinderGui
{

	public class HelloWidget :                                                RectWidget                                                
	{
		                                      private         Label HelloLabel                                                { get; set; }        
		public HelloWidget(IWidget parent) : base(parent)
		{
			                                      AddChild("HelloLabel", new Label(this));
			                                      HelloLabel = (Label) Children["HelloLabel"];
		}

		public override void Layout(IGuiContext context)
		{
			// Casting to IGameContext throws InvalidCastException if the manager passes a
			// different context type.
			Layout((IGameContext) context);
		}

		public virtual void Layout(IGameContext context)
		{
			                                      base.Layout(context);
			                                      HasID = true;
			                                      Width = 200;
			                                      Height = 50;
			                                      // The colors are packed as ints through unchecked
			                                      // casts, because hex literals above 0x7fffffff do
			                                      // not fit a signed int otherwise.
			                                      Colors = new Colors(unchecked((int) 0xffffffff), unchecked((int) 0xffd0d0d0), unchecked((int) 0xffd0d0d0), unchecked((int) 0xffa7a7a7), true);
			                                      HelloLabel.Layout(context);
			                                      HelloLabel.X = 0;
			                                      HelloLabel.Y = 0;
			                                      // Width and Height were set just above, so the label
			                                      // covers the whole 200 by 50 box from its origin,
			                                      // and center alignment places the text in the
			                                      // middle.
			                                      HelloLabel.Width = Width*1.0;
			                                      HelloLabel.Height = Height*1.0;
			                                      HelloLabel.Align = TextAlign.center;
			                                      HelloLabel.Text = "Hello world!";
			                                      HelloLabel.Bold = true;
			                                      HelloLabel.FontColor = new Color(unchecked((int) 0xff000000), true);
			                                      HelloLabel.PostLayout(context);
			                                      base.PostLayout(context);
		}

		public override void Render(IGuiContext context)
		{
			Render((IGameContext) context);
		}
		public virtual void Render(IGameContext context)
		{
			                                      // The rectangle's own render runs before the label's
			                                      // steps, so the label draws on top of the
			                                      // rectangle's colors.
			                                      ConfirmZone(context);
			                                      BeginRender(context);
			                                      base.Render(context);
			                                      HelloLabel.ConfirmZone(context);
			                                      HelloLabel.BeginRender(context);
			                                      HelloLabel.Render(context);
			                                      HelloLabel.PostRender(context);
			                                      PostRender(context);
		}
	}
}
