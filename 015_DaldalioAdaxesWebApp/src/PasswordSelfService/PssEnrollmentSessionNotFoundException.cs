/*
 * Exception type for an enrollment session that cannot be found; it adds nothing beyond the three
 * usual Exception constructors.
 */
using System;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
	public class PssEnrollmentSessionNotFoundException : Exception
	{
		public PssEnrollmentSessionNotFoundException() {}

		public PssEnrollmentSessionNotFoundException(string message) : base(message) {}

		public PssEnrollmentSessionNotFoundException(string message, Exception innerException) : base(message, innerException) {}
	}
}
