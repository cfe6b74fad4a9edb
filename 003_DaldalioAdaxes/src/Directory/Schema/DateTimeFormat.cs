using Daldalio.Adaxes.Directory.Schema.Syntaxes;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Options of the date and time syntax: which wire format it reads and writes.
	/// </summary>
	internal static class DateTimeFormat
	{
		/// <summary>
		/// Generalized time.
		/// </summary>
		public const int Date = 0;

		/// <summary>
		/// UTC time.
		/// </summary>
		public const int UtcTime = OptionFlags.UtcTime;
	}
}
