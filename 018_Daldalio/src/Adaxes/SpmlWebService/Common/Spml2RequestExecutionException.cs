/*
 * Exception for a failed SPML 2 request that carries an ErrorCode alongside the message.
 */
using System;

using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Adaxes.SpmlWebService.Common
{
	[Serializable]
	public class Spml2RequestExecutionException : Spml2Exception
	{
		/// <summary>
		/// No code is supplied here, so errorCode keeps its type's default value.
		/// </summary>
		public Spml2RequestExecutionException() : base()
		{
		}

		/// <summary>
		/// Passes an empty message to the two-argument constructor.
		/// </summary>
		public Spml2RequestExecutionException(ErrorCode errorCode) : this(errorCode, string.Empty)
		{
		}

		public Spml2RequestExecutionException(ErrorCode errorCode, string message) : base(message)
		{
			this.errorCode = errorCode;
		}

		public Spml2RequestExecutionException(ErrorCode errorCode, string message, Exception innerException) : base(message, innerException)
		{
			this.errorCode = errorCode;
		}

		public ErrorCode ErrorCode
		{
			get
			{
				return this.errorCode;
			}
		}

		private ErrorCode errorCode;
	}
}
