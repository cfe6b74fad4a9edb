/*
 * Reports a rejected authentication ticket under the code "unauthenticated". It can carry the
 * reason the ticket was revoked. ToDto adds that reason to the error DTO as an inner error.
 */
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Errors.Dto;
using System;
using System.Security.Authentication;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	[Serializable]
	public class AuthTicketInvalidOrExpiredException : ApiBaseException
	{
		/// <summary>
		/// This field is set only by the constructor that takes a reason; every other constructor
		/// leaves it null.
		/// </summary>
		private AuthTicketRevokeReason? revokeReason;

		public AuthTicketInvalidOrExpiredException()
		{
		}

		public AuthTicketInvalidOrExpiredException(string message) : base(message)
		{
		}

		public AuthTicketInvalidOrExpiredException(string message, AuthTicketRevokeReason? revokeReason) : base(message)
		{
			this.revokeReason = revokeReason;
		}

		public AuthTicketInvalidOrExpiredException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected override String Code => "unauthenticated";

		public override ErrorDto ToDto()
		{
			ErrorDto errorDto = base.ToDto();
			if (this.revokeReason.HasValue)
			{
				// If a reason has no case below, code stays null and no inner error is added.
				string code = null;
				switch (this.revokeReason.Value)
				{
					case AuthTicketRevokeReason.AccountDisabled:
						code = "accountDisabled";
						break;

					case AuthTicketRevokeReason.AccountExpired:
						code = "accountExpired";
						break;

					// For example, PasswordReset produces an inner error with the code
					// "accountPasswordChanged".
					case AuthTicketRevokeReason.PasswordReset:
						code = "accountPasswordChanged";
						break;

					case AuthTicketRevokeReason.PasswordMustBeChanged:
						code = "accountPasswordMustBeChanged";
						break;
				}
				if (code != null)
				{
					errorDto.InnerError = new ErrorDto
					{
						Code = code
					};
				}
			}
			return errorDto;
		}
	}
}
