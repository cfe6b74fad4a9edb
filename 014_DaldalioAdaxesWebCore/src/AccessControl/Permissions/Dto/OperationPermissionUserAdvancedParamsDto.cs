/*
 * Permission entry fixed to the "modifyUserAdvancedParams" name, adding six settable flags that
 * stay false until a caller sets them.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Dto
{
	public class OperationPermissionUserAdvancedParamsDto : OperationPermissionDto
	{
		public bool CanChangeUserParameters { get; set; }
		public bool CanChangeRemoteAccessPermission { get; set; }
		public bool CanChangeCallerId { get; set; }
		public bool CanChangeCallbackOptions { get; set; }
		public bool CanChangeStaticIP { get; set; }
		public bool CanChangeStaticRoutes { get; set; }

		public OperationPermissionUserAdvancedParamsDto() : base(ModifyUserAdvancedParams)
		{
		}
	}
}
