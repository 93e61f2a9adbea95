using System;

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Delegate to invoke when a file localFileName fails.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">Event arguments for this event.</param>
	public delegate void FileFailureHandler(object sender, ScanFailureEventArgs e);
}
