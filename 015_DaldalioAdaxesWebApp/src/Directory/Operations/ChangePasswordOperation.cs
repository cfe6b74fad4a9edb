/*
 * Changes a user's password from an old value to a new one, and both must be non-null at
 * construction. ExecuteAsync views the target as a user and awaits the change. It then rewraps a
 * PasswordRestrictionException as a PasswordPolicyViolationException with the same message.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.App.Directory.Password;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations
{
	public class ChangePasswordOperation : DirectoryOperation
	{
		private readonly string oldPassword;
		private readonly string newPassword;

		public ChangePasswordOperation(IDirectoryObject admUser, string oldPassword, string newPassword) :
			base(admUser)
		{
			if (oldPassword == null)
				throw new ArgumentNullException(nameof(oldPassword));
			if (newPassword == null)
				throw new ArgumentNullException(nameof(newPassword));

			this.oldPassword = oldPassword;
			this.newPassword = newPassword;
		}

		public override async Task<OperationResult> ExecuteAsync()
		{
			var domainUser = DirectoryObject.As<IDirectoryUser>();

			var operationResult = await domainUser.ChangePasswordAsync(oldPassword, newPassword).ConfigureAwait(false);
			// Only the exception type changes here. The result type, inner messages and actual DN
			// are carried over, so apart from the exception the outcome reads the same.
			if (operationResult.Exception != null && 
				operationResult.Exception is PasswordRestrictionException)
				operationResult = new OperationResult(operationResult.ResultType, new PasswordPolicyViolationException(operationResult.Exception.Message), operationResult.InnerMessages, operationResult.ActualObjectDN);

			return operationResult;
		}
	}
}
