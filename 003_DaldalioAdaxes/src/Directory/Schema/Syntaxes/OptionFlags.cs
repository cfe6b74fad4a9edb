namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	/// <summary>
	/// Bits of the options bitmask of a syntax.
	/// </summary>
	internal static class OptionFlags
	{
		/// <summary>
		/// The date and time syntax uses the UTC time format instead of generalized time.
		/// </summary>
		public const int UtcTime = 0x0001;
	}
}
