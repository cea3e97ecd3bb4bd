namespace Brivizo
{
	/// <summary>
	/// Where File finds a relative path: under the application's folder (AppContent), as given
	/// (Direct), in the program's storage folder (Storage), or in the storage folder named by the
	/// path's first part (SpecificStorage).
	/// </summary>
	public enum FileLocation
	{
		AppContent,
		Direct,
		Storage,
		SpecificStorage
	}
}
