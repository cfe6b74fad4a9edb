/*
 * Supplies what a JSON converter for the abstract OperationConfiguration type needs: the name of
 * the property that holds the operation type, and a mapping from each
 * ADM_WEBUI_OPERATION_TYPE_ENUM value to the concrete configuration class for that value.
 * Operations that carry no settings of their own share SimpleOperationConfiguration, while
 * operations with extra settings, such as creating objects, resetting passwords or moving
 * mailboxes, get their own subclass. The mapping is a plain switch with no state, so the same
 * value always yields the same type.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Common.Configuration.Operations;
using System;


namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	/// <summary>
	/// The first type argument is the base type being converted, and the second is the enum whose
	/// value selects the concrete subclass.
	/// </summary>
	public class WebUIOperationConverter : AbstractClassConverter<OperationConfiguration, ADM_WEBUI_OPERATION_TYPE_ENUM>
	{

#pragma warning disable 628
		/// <summary>
		/// This name must match the property under which OperationConfiguration instances store
		/// their operation type, or the type value cannot be found.
		/// </summary>
		protected override string PropertyName
		{
			get { return "OperationType"; }
		}
#pragma warning restore 628

		/// <summary>
		/// Returns null rather than throwing for a value without a case, so a caller can tell an
		/// unknown operation type from a known one.
		/// </summary>
		protected override Type TryDetermineType(ADM_WEBUI_OPERATION_TYPE_ENUM typeId)
		{
			switch (typeId)
			{
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_BROWSE_OBJECT:
					// Browsing, like most entries below, needs no settings beyond the common ones
					// and so maps to the shared SimpleOperationConfiguration.
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ADD_MEMBERS:
					return typeof(AddMembersOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ADD_MEMBER_TO_GROUP:
					return typeof(AddToGroupOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CHANGE_PASSWORD:
					return typeof(ChangePasswordOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CHANGE_PROPERTIES:
					// Several distinct operation types map to the same class, so the configuration
					// object alone does not reveal which operation it belongs to.
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CREATE_OBJECT:
					return typeof(CreateOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CUSTOM_COMMAND:
					return typeof(CustomCommandOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_DELETE_OBJECT:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_DISABLE_ACCOUNT:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ENABLE_ACCOUNT:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MANAGE_GROUPS:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MOVE_OBJECT:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_REMOVE_ACCOUNT_PROTECTION:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_REMOVE_MEMBERS:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_REMOVE_MEMBER_FROM_GROUP:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_RENAME_OBJECT:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MANAGE_REPLICATORS:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MANAGE_DELEGATES:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_RESET_PASSWORD:
					return typeof(ResetPasswordOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_UNLOCK_ACCOUNT:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MANAGE_PERMISSIONS:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_DELETE_FROM_RECYCLE_BIN:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_RESTORE_FROM_RECYCLE_BIN:
					return typeof(RestoreObjectOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_FILTER_ASSIGNMENT:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ORDERING_ASSIGNMENTS:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_FILTER_ENFORCEMENT:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CREATE_MAILBOX:
					return typeof(CreateMailboxOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_MOVE_MAILBOX:
					return typeof(MoveMailboxOperationConfiguration);
				// These six mail-related operations fall through to one shared return of
				// SimpleOperationConfiguration.
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_CONNECT_MAILBOX:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_DISCONNECT_MAILBOX:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ENABLE_MAIL_USER:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_DISABLE_MAIL_USER:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_ENABLE_MAIL_CONTACT:
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_DISABLE_MAIL_CONTACT:
					return typeof(SimpleOperationConfiguration);
				case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_EDIT_MAILBOX_PROPERTIES:
					return typeof(EditExchangePropertiesOperationConfiguration);
				// Any enum value not listed, including one added to the enum later, resolves to
				// null until a case is written for it here.
				default:
					return null;
			}
		}
	}
}
