/*
 * Carries a MediatR password reset request for one directory object, answered with an operation
 * result. It holds a password, a password template, reset options and whether to unlock the
 * account. All of these are fixed at construction and exposed read-only.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using MediatR;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using SecuritySensitiveData = Daldalio.Adaxes.Web.Common.AccessControl.SecuritySensitiveData;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Api
{
	public class ResetPasswordRequest : 
		DirectoryObjectRequestBase, 
		IRequest<OperationResult>
	{
		private readonly SecuritySensitiveData password;
		private readonly string passwordTemplate;
		private readonly ResetPasswordOptions options;
		private readonly bool unlockAccount;

		public ResetPasswordRequest(DirectoryObjectKey directoryObject, SecuritySensitiveData password, string passwordTemplate, ResetPasswordOptions options, bool unlockAccount) :
			base(directoryObject)
		{
			this.password = password;
			this.passwordTemplate = passwordTemplate;
			// Null options are replaced by options built from three nulls, so Options is never
			// null.
			this.options = options ?? new ResetPasswordOptions(null, null, null);
			this.unlockAccount = unlockAccount;
		}

		public SecuritySensitiveData Password => password;

		public string PasswordTemplate => passwordTemplate;

		public ResetPasswordOptions Options => options;

		public bool UnlockAccount => unlockAccount;
	}
}
