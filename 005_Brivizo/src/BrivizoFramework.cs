using System;
using Brivizo.FNAEXT;

namespace Brivizo
{
	/// <summary>
	/// Where every program starts: Init readies the platform (SDL, the clipboard) and then runs the
	/// program, which opens its GameContainer.
	/// </summary>
	public static class BrivizoFramework
	{
		public static void Init(Action onReady)
		{
			FNAPlatformEXT.Init();
			Clipboard.Init();
			// joined with input: KeyExtensions.PlatformInputProvider = ...;
			onReady();
		}
	}
}
