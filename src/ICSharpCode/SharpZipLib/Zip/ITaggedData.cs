namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Defines the contract for tagged data within a zip extra data field.
	/// </summary>
	/// <remarks>Tagged data sections often have their own internal structure; although the content and format of these is often well known
	/// they are defined in external documents.  The class using this interface is responsible for280 these details.</remarks>
	internal interface ITaggedData
	{
		/// <summary>
		/// Get the ID for this tagged data value.
		/// </summary>
		/// <remarks>The ID is an encoded value specific to <see cref="ZipExtraData"/> representing the type of this value.
		/// Refer to <see href="https://ja.wikipedia.org/wiki/ZIP_(file_format)#Extra_field">
		/// the Zip Extra Field Documentation</see> for more information.</remarks>
		short TagID { get; }
	}
}
