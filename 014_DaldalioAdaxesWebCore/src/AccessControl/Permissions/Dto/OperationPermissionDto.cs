/*
 * Base permission entry holding a non-empty operation name. Its constants hold the names the
 * handlers emit, and its JSON metadata lets derived entries serialize their extra fields.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Dto
{
	/// <summary>
	/// The derived types are registered without a type discriminator. A derived entry held as
	/// OperationPermissionDto is therefore written with its own properties, but no type tag is
	/// added.
	/// </summary>
	[JsonDerivedType(typeof(OperationPermissionConvertMailboxDto))]
	[JsonDerivedType(typeof(OperationPermissionCreateObjectDto))]
	[JsonDerivedType(typeof(OperationPermissionCustomCommandDto))]
	[JsonDerivedType(typeof(OperationPermissionUserAdvancedParamsDto))]
	[JsonDerivedType(typeof(OperationPermissionModifyPropertiesDto))]
	[JsonDerivedType(typeof(OperationPermissionResetPasswordDto))]
	public class OperationPermissionDto
	{
		/// <summary>
		/// These are the wire values for OperationName. Several derived DTOs pass one of them to
		/// the base constructor, so changing a value changes what clients receive.
		/// </summary>
		internal const string ModifyMembers = "modifyMembers";
		internal const string ModifyMembership = "modifyMembership";
		internal const string ChangePassword = "changePassword";
		internal const string CopyObject = "copy";
		internal const string CreateObject = "create";
		internal const string CreateMailbox = "createMailbox";
		internal const string MoveMailbox = "moveMailbox";
		internal const string DeleteObject = "delete";
		internal const string DeleteEmailAddress = "deleteEmailAddress";
		internal const string DeleteMailbox = "deleteMailbox";
		internal const string ConvertMailbox = "convertMailbox";
		internal const string ModifyAccountStatus = "modifyAccountStatus";
		internal const string EnableEmailAddress = "enableEmailAddress";
		internal const string ModifyExchangeProperties = "modifyExchangeProperties";
		internal const string ModifyObject = "modify";
		internal const string ModifyUserAdvancedParams = "modifyUserAdvancedParams";
		internal const string ResetPassword = "resetPassword";
		internal const string UnlockAccount = "unlockAccount";
		internal const string SendSms = "sendSms";
		internal const string ResetAccount = "resetAccount";
		internal const string Rename = "rename";
		internal const string Move = "move";
		internal const string CustomCommand = "customCommand";
		internal const string RestoreDeletedObject = "restoreDeletedObject";

		internal const string ResetMultifactorAuthentication = "resetMultifactorAuthentication";
		internal const string ApprovalApprove = "approvalApprove";
		internal const string ApprovalDeny = "approvalDeny";
		internal const string ApprovalCancel = "approvalCancel";
		internal const string ApprovalManageApprovers = "approvalManageApprovers";
		internal const string ApprovalResendNotifications = "approvalResendNotifications";

		public string OperationName { get; }

		public OperationPermissionDto(string operationName)
		{
			// A null or empty name throws, so every constructed entry, derived ones included, has
			// a non-empty OperationName.
			ExceptionHelper.ThrowIfNullOrEmpty(operationName, nameof(operationName));

			OperationName = operationName;
		}
	}
}
