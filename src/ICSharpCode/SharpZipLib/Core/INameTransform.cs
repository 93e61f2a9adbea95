namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Defines method used to transform names
	/// </summary>
	public interface INameTransform
	{
		/// <summary>
		/// Given a string possibly containing directory information
		/// return a transformed version usually for use in archives.
		/// </summary>
		/// <param name="name">The name to transform.</param>
		/// <returns>The transformed name.</returns>
		string TransformFile(string name);

		/// <summary>
		/// Transform a localFileName as a directory localFileName.
		/// </summary>
		/// <param name="name">The localFileName to transform.</param>
		/// <returns>The transformed localFileName.</returns>
		string TransformDirectory(string name);
	}
}
