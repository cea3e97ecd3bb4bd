/*
 * Kinds of file a class can be loaded from, as named by LoadableFromAttribute.
 */
using System.Runtime.CompilerServices;

namespace Brivizo
{
	[PreserveMemberCase]
	public enum FileType
	{
		Canvas,
		Binary,
		Text,
		BufferedAudio,
		StreamingAudio,
	}
}
