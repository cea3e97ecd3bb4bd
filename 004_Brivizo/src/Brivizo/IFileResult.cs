namespace Brivizo
{
	/// <summary>
	/// Marks a type that File.Load can produce from a loaded file.
	/// </summary>
	public interface IFileResult
	{
	}
}
