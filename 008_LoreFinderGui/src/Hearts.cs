/*
 * Draws the life display as an empty-heart texture with a child image of the life texture over it,
 * whose width follows context.Life. Layout configures the parent, then the child between the
 * child's Layout and PostLayout calls, and ends with the parent's PostLayout. Render nests the
 * child's calls inside the parent's render pass in the same way.
 */
using Brivizo;
using Brivizo.Gui;
using Brivizo.GuiLibrary;
using LoreFinderInterface;

namespace LoreFinderGui
{
	public  class Hearts :                                               Image                                                
	{
		                                      private         Image _Image1                                                { get; set; }        
		public Hearts(IWidget parent) : base(parent)
		{
			                                      AddChild("_Image1", new Image(this));
			                                      _Image1 = (Image) Children["_Image1"];
		}

		public override void Layout(IGuiContext context)
		{
			// The GUI-level override casts to IGameContext, so any other context type throws
			// InvalidCastException here; the typed overload below does the work.
			Layout((IGameContext) context);
		}

		public virtual void Layout(IGameContext context)
		{
			                                      base.Layout(context);
			                                      HasID = false;
			                                      Texture = context.GetAsset<SubTexture>(AssetType.HeartNoLife);
			                                      _Image1.Layout(context);
			                                      _Image1.ClipContents = true;
			                                      _Image1.Texture = context.GetAsset<SubTexture>(AssetType.Life);
			                                      _Image1.Fit = ImageFit.none;
			                                      // With clipping on and Fit none, the width sets how
			                                      // many life units show: Life 3 with a 16-pixel
			                                      // texture gives 48 pixels.
			                                      _Image1.Width = context.Life*_Image1.Texture.Width;
			                                      // Reads the parent's Height after the parent's own
			                                      // layout steps above, so the fill spans the
			                                      // container's height.
			                                      _Image1.Height = Height*1.0;
			                                      _Image1.PostLayout(context);
			                                      base.PostLayout(context);
		}

		public override void Render(IGuiContext context)
		{
			Render((IGameContext) context);
		}
		public virtual void Render(IGameContext context)
		{
			                                      // The child's render calls sit between the parent's
			                                      // BeginRender and PostRender.
			                                      ConfirmZone(context);
			                                      BeginRender(context);
			                                      base.Render(context);
			                                      _Image1.ConfirmZone(context);
			                                      _Image1.BeginRender(context);
			                                      _Image1.Render(context);
			                                      _Image1.PostRender(context);
			                                      PostRender(context);
		}
	}
}
