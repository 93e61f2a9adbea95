namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// The different methods by which an entry in a Zip file can be compressed/decompressed.
	/// </summary>
	public enum CompressionMethod
	{
		/// <summary>
		/// The file is stored (no compression)
		/// </summary>
		Stored   = 0,

        /// <summary>
        /// The file is Deflated
        /// </summary>
        Deflated = 8,

        /// <summary>
        /// The file is Deflated using deflate64
        /// </summary>
        Deflate64 = 9,

        /// <summary>
        /// The file is BZip2 compressed
        /// </summary>
        BZip2 = 12,

        /// <summary>
        /// An extended method using multiple compression methods
        /// </summary>
        WinZipAES = 99
	}
}
