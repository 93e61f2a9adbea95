namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Deletegate to invoke when processing directories.
	/// </summary>
	/// <param name="sender">The source of the event</param>
	/// <param name="e">The event arguments.</param>
	public delegate void ProcessDirectoryHandler(object sender, DirectoryEventArgs e);
}
