namespace Brivizo
{
    /// <summary>
    /// Provides access to platform-specific services such as paths and URL handling.
    /// </summary>
    internal interface IPlatformProvider
    {
        /// <summary>
        /// Gets the type of the current platform.
        /// </summary>
        PlatformType GetPlatformType();

        /// <summary>
        /// Gets a description of the operating system.
        /// </summary>
        string GetOS();

        /// <summary>
        /// Gets the path separator of this platform.
        /// </summary>
        string PathSeparator { get; }

        /// <summary>
        /// Opens the specified URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="throwOnError">Whether an error is thrown when the URL cannot be opened.</param>
        /// <returns>True if the URL was opened.</returns>
        bool OpenUrl(string url, bool throwOnError);

        /// <summary>
        /// Determines whether the specified path is rooted.
        /// </summary>
        bool IsPathRooted(string path);

        /// <summary>
        /// Gets the full path of the specified path.
        /// </summary>
        string GetFullPath(string path);

        /// <summary>
        /// Gets the path of the application's content.
        /// </summary>
        string GetAppContentPath();

        /// <summary>
        /// Gets the storage path for the preferred directory name.
        /// </summary>
        string GetStoragePath(string preferredDirectoryName);

        /// <summary>
        /// Gets the storage path of a file within the preferred directory name.
        /// </summary>
        string GetStoragePath(string preferredDirectoryName, string file);
    }
}
