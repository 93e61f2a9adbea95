using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Providesettings and data for <see cref="IDynamicDataSource"/> objects.
	/// </summary>
	public interface IDynamicDataSource
	{
		/// <summary>
		/// Get a <see cref="Stream"/> containing the data for a particular <see cref="ZipEntry"/>.
		/// </summary>
		/// <param name="entry">The <see cref="ZipEntry"/> to get data for.</param>
		/// <param name="name">The localFileName for the entry.</param>
		/// <returns>Returns a stream for use when obtaining entry data.</returns>
		Stream GetSource(ZipEntry entry, string name);
	}
}
