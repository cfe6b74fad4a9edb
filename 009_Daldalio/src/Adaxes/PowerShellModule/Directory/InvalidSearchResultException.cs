/*
 * Exception subclass that adds no members; its three constructors pass the message and inner
 * exception to Exception.
 */
using System;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	public class InvalidSearchResultException : Exception
	{
		public InvalidSearchResultException()
		{ }

		public InvalidSearchResultException(string message)
			: base(message)
		{ }

		public InvalidSearchResultException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
