namespace Brivizo
{
	/// <summary>
	/// Raised by an asset when it has loaded.
	/// </summary>
	public delegate void AssetLoadedHandler(IAsset asset);

	/// <summary>
	/// Something a ContentManager loads: Load starts it from its file (the path under the content
	/// root), and FinalizeContent, which the manager calls every frame until Loaded, finishes it.
	/// An asset sets Loaded and raises OnLoad itself.
	/// </summary>
	public interface IAsset
	{
		bool Ready { get; }
		bool Loaded { get; }
		string Name { get; }
		event AssetLoadedHandler OnLoad;
		void Load(ContentManager content, string file, string name, params object[] args);
		void FinalizeContent();
	}
}
