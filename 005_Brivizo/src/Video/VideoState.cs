/*
 * Names the three states a video can be in: stopped, playing, complete.
 */
namespace Brivizo.Video
{
	public enum VideoState
	{
		Stopped,
		Playing,
		Complete,
	}
}
