namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Defines a factory that can create a <see cref="ITaggedData"/> of the specified type.
	/// </summary>
	internal interface ITaggedDataFactory
	{
		/// <summary>
		/// Create a <see cref="ITaggedData"/> for the specified tag.
		/// </summary>
		/// <param name="tag">The tag ID.</param>
		/// <param name="data">The data to use in initialising the value.</param>
		/// <param name="offset">The offset within <paramref name="data">data</paramref> to initialise from.</param>
		/// <param name="count">The number of bytes available in <paramref name="data">data</paramref>.</param>
		/// <returns>The instance of <see cref="ITaggedData"/> created; or null if the ID is not supported.</returns>
		ITaggedData Create(short tag, byte[] data, int offset, int count);
	}
}
