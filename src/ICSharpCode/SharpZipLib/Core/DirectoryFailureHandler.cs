using System;

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Delegate to invoke when a directory fails.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">Event arguments for this event.</param>
	public delegate void DirectoryFailureHandler(object sender, ScanFailureEventArgs e);
}
