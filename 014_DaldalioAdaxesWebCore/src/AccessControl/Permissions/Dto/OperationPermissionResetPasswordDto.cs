/*
 * Permission entry fixed to the "resetPassword" name, carrying three settable flags for options
 * offered alongside a reset.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Dto
{
	public class OperationPermissionResetPasswordDto : OperationPermissionDto
	{
		public bool CannotChangePasswordAllowed { get; set; }
		public bool PasswordNeverExpiresAllowed { get; set; }
		public bool UnlockAccountAllowed { get; set; }

		public OperationPermissionResetPasswordDto() : base(ResetPassword)
		{
		}
	}
}
