using System;

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// The method+spirit of this eventhandler is comparable to <c>ProcessFileHandler</c>,
	/// but this one can be hooked up to a <see cref="StreamUtils.Copy(Stream, Stream, byte[], ProgressHandler, TimeSpan, Object, string)">Stream Copy</see>
	/// operation, to display progress for single (potentially very large) files.
	/// </summary>
	public delegate void ProgressHandler(object sender, ProgressEventArgs e);
}
