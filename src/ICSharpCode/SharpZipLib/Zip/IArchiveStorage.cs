using System;
using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Class used to determine the type of temporary storage to utilise.
	/// </summary>
	public interface IArchiveStorage
	{
		/// <summary>
		/// Gets a value indicating the <see cref="FileUpdateMode"/> to apply.
		/// </summary>
		FileUpdateMode UpdateMode
		{
			// Only a getter is declared, so the implementation fixes the mode and callers cannot
			// switch it. With Safe, updates go through the temporary output and copy. With Direct,
			// OpenForDirectUpdate is used, and it may return null when no such stream can be
			// supplied.
			get;
		}

		/// <summary>
		/// Get the temporary output stream to used when updating.
		/// </summary>
		/// <returns>Returns the temporary output stream.</returns>
		Stream GetTemporaryOutput();

		/// <summary>
		/// Convert a temporary output stream to the final stream.
		/// </summary>
		/// <returns>Returns the final output stream.</returns>
		Stream ConvertTemporaryToFinal();

		/// <summary>
		/// Make a temporary copy  of the original stream.
		/// </summary>
		/// <param name="stream">The <see cref="Stream"/> to copy.</param>
		/// <returns>Returns the copied input stream.</returns>
		Stream MakeTemporaryCopy(Stream stream);

		/// <summary>
		/// Return a stream suitable for performing direct updates on the original source.
		/// </summary>
		/// <param name="stream">The current stream.</param>
		/// <returns>Returns a stream suitable for direct updating.</returns>
		/// <remarks>If the implementation cannot supply such a stream return null.</remarks>
		Stream OpenForDirectUpdate(Stream stream);

		/// <summary>
		/// Dispose of the ArchiveStorage object
		/// </summary>
		void Dispose();
	}
}
