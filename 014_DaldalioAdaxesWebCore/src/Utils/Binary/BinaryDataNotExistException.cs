/*
 * Signals that no binary value exists for an identifier; every constructor uses the localized
 * no-binary-value message when given no message or null.
 */
using System;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	public class BinaryDataNotExistException : Exception
	{
		public BinaryDataNotExistException()
			: this(Strings.ErrorNoBinaryValue)
		{
		}

		public BinaryDataNotExistException(string message)
			: base(message ?? Strings.ErrorNoBinaryValue)
		{
		}

		public BinaryDataNotExistException(string message, Exception innerException)
			: base(message ?? Strings.ErrorNoBinaryValue, innerException)
		{
		}
	}
}
