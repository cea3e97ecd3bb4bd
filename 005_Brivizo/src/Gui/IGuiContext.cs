namespace Brivizo.Gui
{
	/// <summary>
	/// What a GUI is given to reach its game. Widgets generated from layouts cast it to the context
	/// type they were generated for; a game container fulfils it with its own device and content.
	/// </summary>
	public interface IGuiContext
	{
		GraphicsDevice GraphicsDevice { get; }

		/// <summary>
		/// The game's assets, whose fonts labels draw with.
		/// </summary>
		ContentManager Content { get; }
	}
}
