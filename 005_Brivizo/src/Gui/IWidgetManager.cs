namespace Brivizo.Gui
{
	/// <summary>
	/// The root of a widget tree, which top-level widgets such as flow views are added to.
	/// </summary>
	public interface IWidgetManager
	{
		void AddChild(IWidget widget);
		void RemoveChild(IWidget widget);
		/// <summary>
		/// The batch the tree draws into; begun while the manager renders.
		/// </summary>
		SpriteBatch SpriteBatch { get; }
	}
}
