/*
 * Draws a mana container texture with a clipped mana-fill image inside it, inset 4 pixels. The
 * fill's width follows context.Mana. The bar hides itself when Mana is negative. Layout and Render
 * use the same parent-then-child nesting as the other widgets: the child is set up and drawn
 * between the container's Layout/BeginRender and PostLayout/PostRender calls.
 */
using Brivizo;
using Brivizo.Gui;
using Brivizo.GuiLibrary;
using LoreFinderInterface;

namespace LoreFinderGui
{
	public  class ManaBar :                                               Image                                                
	{
		                                      private         Image _Image3                                                { get; set; }        
		public ManaBar(IWidget parent) : base(parent)
		{
			                                      AddChild("_Image3", new Image(this));
			                                      _Image3 = (Image) Children["_Image3"];
		}

		public override void Layout(IGuiContext context)
		{
			Layout((IGameContext) context);
		}

		public virtual void Layout(IGameContext context)
		{
			                                      base.Layout(context);
			                                      HasID = false;
			                                      Texture = context.GetAsset<SubTexture>(AssetType.ManaContainer);
			                                      // A negative Mana marks that there is no mana to
			                                      // show; InGameGui uses the same test to choose its
			                                      // layout.
			                                      Visible = context.Mana >= 0;
			                                      _Image3.Layout(context);
			                                      // The fill is offset 4 pixels on each axis from the
			                                      // container's origin, so it draws inside the
			                                      // container's border area.
			                                      _Image3.X = 4;
			                                      _Image3.Y = 4;
			                                      _Image3.ClipContents = true;
			                                      _Image3.Texture = context.GetAsset<SubTexture>(AssetType.Mana);
			                                      _Image3.Fit = ImageFit.none;
			                                      // Each mana point adds one texture width, so Mana 5
			                                      // with a 10-pixel texture gives 50 pixels;
			                                      // ClipContents with Fit none keeps the texture from
			                                      // stretching.
			                                      _Image3.Width = context.Mana*_Image3.Texture.Width;
			                                      // The fill takes the container's full Height, read
			                                      // after the container's own layout steps above.
			                                      _Image3.Height = Height*1.0;
			                                      _Image3.PostLayout(context);
			                                      base.PostLayout(context);
		}

		public override void Render(IGuiContext context)
		{
			Render((IGameContext) context);
		}
		public virtual void Render(IGameContext context)
		{
			                                      ConfirmZone(context);
			                                      BeginRender(context);
			                                      base.Render(context);
			                                      _Image3.ConfirmZone(context);
			                                      _Image3.BeginRender(context);
			                                      _Image3.Render(context);
			                                      _Image3.PostRender(context);
			                                      PostRender(context);
		}
	}
}
