using System.Collections.Generic;
using System.Globalization;

namespace Brivizo
{
	/// <summary>
	/// Known gamepad makers by the USB vendor id at the start of a gamepad's GUID, which holds the
	/// vendor and product ids as four little-endian bytes in hex ("5e048e02" for 045e:028e).
	/// </summary>
	internal static class GamepadTypes
	{
		/// <summary>
		/// The vendor's name, and the type of all its pads where they share one.
		/// </summary>
		private static readonly Dictionary<int, string[]> vendors = new Dictionary<int, string[]>()
		{
			{ 0x045e, new[] { "Microsoft", "XInput Gamepad" } },
			{ 0x054c, new[] { "Sony", null } },
			{ 0x057e, new[] { "Nintendo", null } },
		};

		/// <summary>
		/// Null when the type is unknown.
		/// </summary>
		public static string GetType(Gamepad gamepad)
		{
			string[] vendor = Lookup(gamepad.Guid);
			return vendor == null ? null : vendor[1];
		}

		/// <summary>
		/// Null when the vendor is unknown.
		/// </summary>
		public static string GetVendor(Gamepad gamepad)
		{
			string[] vendor = Lookup(gamepad.Guid);
			return vendor == null ? null : vendor[0];
		}

		private static string[] Lookup(string guid)
		{
			int low, high;
			string[] vendor;
			if (guid == null || guid.Length < 4
				|| !int.TryParse(guid.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out low)
				|| !int.TryParse(guid.Substring(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out high)
				|| !vendors.TryGetValue(low | (high << 8), out vendor))
				return null;
			return vendor;
		}
	}
}
