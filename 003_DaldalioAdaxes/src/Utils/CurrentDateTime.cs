/*
 * Supplies the current local and UTC time through ICurrentDateTime, with one shared Instance for
 * callers.
 */
namespace Daldalio.Adaxes.Utils
{
	using System;
	
	public class CurrentDateTime : ICurrentDateTime
	{	
		public static ICurrentDateTime Instance { get; } = new CurrentDateTime();

		public DateTime GetNow() => DateTime.Now;

		public DateTime GetNowUtc() => DateTime.UtcNow;
    }
}
