/*
 * Recurrence kinds with explicit values; Minutely is 6, placed after Monthly rather than before
 * Hourly.
 */
namespace Daldalio.Adaxes.Models
{
	public enum RecurrencePatternType
	{
		None = 0,
		Once = 1,
		Hourly = 2,
		Daily = 3,
		Weekly = 4,
		Monthly = 5,
		Minutely = 6,
	}
}
