using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Brivizo.Text
{
	public static class MD5
	{
		/// <summary>
		/// The attribute names md5({str}) as the inline form of a call.
		/// </summary>
		[InlineCode("md5({str})")]
		public static string Hash(string str)
		{
			// Returns the MD5 digest of the string's UTF-8 bytes in hex.
			var md5 = System.Security.Cryptography.MD5.Create();
			var input = Encoding.UTF8.GetBytes(str);

			var hash = md5.ComputeHash(input);
			var sb = new StringBuilder();

			for (int i = 0; i < hash.Length; i++)
			{
				// "x2" writes two lowercase hex digits per byte and pads 0x0A to "0a", so the 16
				// digest bytes give 32 characters.
				sb.Append(hash[i].ToString("x2"));
			}

			return sb.ToString();
		}
	}
}
