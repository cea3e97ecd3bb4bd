using System;
using Brivizo.FNAEXT;

namespace Brivizo
{
	/// <summary>
	/// Where every program starts: Init readies the platform (SDL, the clipboard, key names) and then runs the
	/// program, which opens its GameContainer.
	/// </summary>
	public static class BrivizoFramework
	{
		public static void Init(Action onReady)
		{
			FNAPlatformEXT.Init();
			Clipboard.Init();
			KeyExtensions.PlatformInputProvider = new Brivizo.Input.SDLInputProvider();
			onReady();
		}
	}
}
