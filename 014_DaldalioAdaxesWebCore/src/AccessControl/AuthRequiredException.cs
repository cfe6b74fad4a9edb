/*
 * Reports that a request needs authentication, using the API error code "unauthenticated" and the
 * three standard exception constructors.
 */
using Daldalio.Adaxes.Web.Core.Common.Errors;
using System;
using System.Security.Authentication;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public class AuthRequiredException : ApiBaseException
	{
		public AuthRequiredException()
		{
		}

		public AuthRequiredException(string message) : base(message)
		{
		}

		public AuthRequiredException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected override String Code => "unauthenticated";
	}
}
