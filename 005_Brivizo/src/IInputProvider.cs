namespace Brivizo
{
	/// <summary>
	/// The platform's part in naming keys.
	/// </summary>
	internal interface IInputProvider
	{
		/// <summary>
		/// The key that sits where the given key sits on a US keyboard.
		/// </summary>
		Key LocationalToActual(Key key);

		/// <summary>
		/// The platform's own name of a key, or null to use the engine's.
		/// </summary>
		string GetKeyNameByPlatform(Key key, bool shortened);
	}
}
