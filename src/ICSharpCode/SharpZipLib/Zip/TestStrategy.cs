namespace ICSharpCode.SharpZipLib.Zip
{
    /// <summary>
    /// Test strategy to use when performing testing.
    /// </summary>
    public enum TestStrategy
    {
        /// <summary>
        /// Stop testing at the first failure detected
        /// </summary>
        FindFirstError,

        /// <summary>
        /// Find all errors in the archive.
        /// </summary>
        FindAllErrors,
    }
}
