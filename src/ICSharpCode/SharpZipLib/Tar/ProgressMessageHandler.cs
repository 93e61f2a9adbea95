namespace ICSharpCode.SharpZipLib.Tar
{
	/// <summary>
	/// The method signature for handling progress messages from <see cref="TarArchive"/>.
	/// </summary>
	/// <param name="archive">The <see cref="TarArchive"/> performing the operation.</param>
	/// <param name="entry">The <see cref="TarEntry"/> being processed.</param>
	/// <param name="message">A message associated with this entry indicating the current status</param>
	public delegate void ProgressMessageHandler(TarArchive archive, TarEntry entry, string message);
}
