/*
 * Exception for invalid Exchange mail parameters, offering the usual constructors; the protected
 * one is used when a serialized instance is read back.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	[Serializable]
	public class InvalidExchangeMailParametersException : Exception
	{
		public InvalidExchangeMailParametersException()
		{
		}

		public InvalidExchangeMailParametersException(string message) : base(message)
		{
		}

		public InvalidExchangeMailParametersException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected InvalidExchangeMailParametersException([NotNull] SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
