/*
 * Keeps a static map from each keyboard-bound menu function to its key binds, rebuilt from an
 * input handler's binds, and answers whether a key code triggers a given function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;

namespace LoreFinderInterface
{
	public static class BoundFunctions
	{
		public static Dictionary<BindFunction, List<KeyBind>> BoundKeys;



		public static void Update(InputHandler input)
		{
			// The dictionary is reused across calls and cleared, so binds removed since the last
			// call disappear.
			if (BoundKeys == null)
				BoundKeys = new Dictionary<BindFunction, List<KeyBind>>();
			else
				BoundKeys.Clear();

			foreach (var bind in input.Binds)
			{
				if (bind.Device == InputDevice.Keyboard && EnumHelper.IsDefined<BindFunction>(bind.Info))
				{
					var func = (BindFunction)bind.Info;
					var keyBind = (KeyBind)bind;

					List<KeyBind> keyBinds;
					if (!BoundKeys.TryGetValue(func, out keyBinds))
					{
						keyBinds = new List<KeyBind>();
						BoundKeys[func] = keyBinds;
					}

					keyBinds.Add(keyBind);
				}
			}
		}

		/// <summary>
		/// Update must run first, because BoundKeys stays null until then.
		/// </summary>
		public static bool KeyIsFunction(int keyCode, BindFunction func)
		{
			List<KeyBind> keyBinds;
			if (!BoundKeys.TryGetValue(func, out keyBinds) || keyBinds == null)
				return false;

			// Take(1) stops the scan at the first matching key code.
			return keyBinds.Where(k => k.KeyCode == keyCode).Take(1).Count() > 0;
		}
	}
}
