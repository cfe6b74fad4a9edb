/*
 * Exception for a rejected license that carries an InvalidLicenseExceptionType in a public
 * read-only field, which each constructor sets alongside the usual message and inner exception.
 */
using System;

namespace Daldalio.Adaxes.Licensing
{
	public class InvalidLicenseException : Exception
	{
		public readonly InvalidLicenseExceptionType Type;

		public InvalidLicenseException(InvalidLicenseExceptionType type)
		{
			this.Type = type;
		}

		public InvalidLicenseException(InvalidLicenseExceptionType type, string message)
			: base(message)
		{
			this.Type = type;
		}

		public InvalidLicenseException(InvalidLicenseExceptionType type, string message, Exception innerException)
			: base(message, innerException)
		{
			this.Type = type;
		}
	}
}
