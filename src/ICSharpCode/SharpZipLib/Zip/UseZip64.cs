namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// The Mode used to determine if <see href="http://www.pkware.com/documents/casestudies/APPNOTE.TXT">Zip64</see> extensions should be used when writing zip archives.
	/// </summary>
	/// <remarks>For details of Zip64 consult the PKWare appnote available <see href="http://www.pkware.com/documents/casestudies/APPNOTE.TXT">here</see>.</remarks>
	public enum UseZip64
	{
		/// <summary>
		/// Zip64 will not be forced on entries during processing.
		/// An entry can have this overriden by use of <see cref="ZipEntry.ForceZip64"/>.
		/// </summary>
		Off,

		/// <summary>
		/// Force entry headers and central directory to be in Zip64 format regardless.
		/// </summary>
		On,

		/// <summary>
		/// Zip64 extensions will be used only when required.
		/// </summary>
		Dynamic,
	}
}
