namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Operation types reported in <see cref="ZipTestResultHandler"/>
	/// </summary>
	public enum TestOperation
	{
		/// <summary>
		/// Setting things up
		/// </summary>
		Initialising,

		/// <summary>
		/// About to test the entry header
		/// </summary>
		EntryHeader,

		/// <summary>
		/// About to test entry data
		/// </summary>
		EntryData,

		/// <summary>
		/// Entry testing is complete.
		/// </summary>
		EntryComplete,

		/// <summary>
		/// Running miscellaneous tests
		/// </summary>
		MiscellaneousTests,

		/// <summary>
		/// Testing is complete
		/// </summary>
		Complete,
	}
}
