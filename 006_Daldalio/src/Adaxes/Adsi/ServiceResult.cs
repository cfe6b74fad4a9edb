namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Result codes (COM HRESULT values) that the directory objects put into the execution log
	/// entries they write.
	/// </summary>
	internal static class ServiceResult
	{
		/// <summary>
		/// The operation succeeded with a remark (a warning entry).
		/// </summary>
		public const int S_FALSE = 1;

		/// <summary>
		/// Unspecified failure (an error entry).
		/// </summary>
		public const int E_FAIL = unchecked((int)0x80004005);
	}
}
