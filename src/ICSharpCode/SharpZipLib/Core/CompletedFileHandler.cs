using System;

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Delegate to invoke when after files have been processed.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">Event arguments for this event.</param>
	public delegate void CompletedFileHandler(object sender, ScanEventArgs e);
}
