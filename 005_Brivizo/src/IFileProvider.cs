namespace Brivizo
{
	/// <summary>
	/// The platform's image decoder for File: LoadImage runs on a loading thread and gives the
	/// decoded image (or sets the result's Error and gives null); ImageToCanvas makes the Canvas of
	/// it on the thread that empties File's queue.
	/// </summary>
	interface IFileProvider
	{
		object LoadImage(FileResult res);
		Canvas ImageToCanvas(FileResult result);
	}
}
