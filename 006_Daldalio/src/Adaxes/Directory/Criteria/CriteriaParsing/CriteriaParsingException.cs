/*
 * Exception raised by the criteria parser for any failed parse, optionally wrapping the
 * lower-level exception that caused it.
 */
using System;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing
{
	public class CriteriaParsingException : Exception
	{
		public CriteriaParsingException()
			: base()
		{
		}

		public CriteriaParsingException(string message)
			: base(message)
		{
		}

		public CriteriaParsingException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
