/*
 * Lays out the in-game overlay as a full-screen rectangle with the hearts display and the mana bar
 * near the top edge. When context.Mana is negative, only the hearts are placed, centered, and the
 * mana bar is moved far off to the left. Otherwise the two sit on either side of the screen's
 * center line. Render draws the hearts, then the mana bar, inside the overlay's own render pass.
 */
using Brivizo;
using Brivizo.Gui;
using LoreFinderInterface;

namespace LoreFinderGui
{
	public  class InGameGui :                                               RectWidget                                                
	{
		                                      private         Hearts _Hearts2                                                { get; set; }        
		                                      private         ManaBar mana                                                { get; set; }        
		public InGameGui(IWidget parent) : base(parent)
		{
			                                      AddChild("_Hearts2", new Hearts(this));
			                                      _Hearts2 = (Hearts) Children["_Hearts2"];
			                                      AddChild("mana", new ManaBar(this));
			                                      mana = (ManaBar) Children["mana"];
		}

		public override void Layout(IGuiContext context)
		{
			Layout((IGameContext) context);
		}

		public virtual void Layout(IGameContext context)
		{
			                                      base.Layout(context);
			                                      HasID = true;
			                                      // The overlay's size is taken from Screen on every
			                                      // layout, so it follows screen-size changes.
			                                      Width = Screen.Width*1.0;
			                                      Height = Screen.Height*1.0;
			                                      // The hearts' Layout runs before X is computed,
			                                      // because the X formula reads _Hearts2.Width.
			                                      _Hearts2.Layout(context);
			                                      // With negative Mana the hearts are centered: a
			                                      // screen 800 wide and hearts 96 wide give X = 352.
			                                      // Otherwise they end 8 pixels left of center: 800/2
			                                      // - 96 - 8 = 296.
			                                      _Hearts2.X = context.Mana < 0 ? (Screen.Width - _Hearts2.Width)/2 : Screen.Width/2 - _Hearts2.Width - 8;
			                                      _Hearts2.Y = 8;
			                                      _Hearts2.PostLayout(context);
			                                      mana.Layout(context);
			                                      // With mana, the bar starts 8 pixels right of center
			                                      // (408 on an 800-wide screen), leaving a 16-pixel
			                                      // gap after the hearts. Without mana, X = -6000
			                                      // moves it off screen, and ManaBar also sets its own
			                                      // Visible to false.
			                                      mana.X = context.Mana >= 0 ? Screen.Width/2 + 8 : -6000;
			                                      mana.Y = 8;
			                                      mana.PostLayout(context);
			                                      base.PostLayout(context);
		}

		public override void Render(IGuiContext context)
		{
			Render((IGameContext) context);
		}
		/// <summary>
		/// The order of the calls sets the draw order: the overlay, then the hearts, then the mana
		/// bar.
		/// </summary>
		public virtual void Render(IGameContext context)
		{
			                                      ConfirmZone(context);
			                                      BeginRender(context);
			                                      base.Render(context);
			                                      _Hearts2.ConfirmZone(context);
			                                      _Hearts2.BeginRender(context);
			                                      _Hearts2.Render(context);
			                                      _Hearts2.PostRender(context);
			                                      mana.ConfirmZone(context);
			                                      mana.BeginRender(context);
			                                      mana.Render(context);
			                                      mana.PostRender(context);
			                                      PostRender(context);
		}
	}
}
