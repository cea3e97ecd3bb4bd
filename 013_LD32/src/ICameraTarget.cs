/*
 * Anything exposing a Vector2 CameraOffset through a read-only property.
 */
using Brivizo;

namespace LD32
{
	public interface ICameraTarget
	{
		Vector2 CameraOffset {
			get;
		}
	}
}
