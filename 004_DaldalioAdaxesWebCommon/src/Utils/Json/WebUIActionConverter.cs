/*
 * Selects the concrete WebUIAction subclass for an incoming action object from its "ActionType"
 * property, an ADM_WEBUI_ACTION_TYPE_ENUM value. The mapping covers twenty-five enum members, from
 * object creation, modification and deletion through password, account, group membership,
 * Exchange, O365, SMS, custom command and link actions. The shared base converter does the reading
 * and the error handling.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public class WebUIActionConverter :
		AbstractClassConverter<WebUIAction, ADM_WEBUI_ACTION_TYPE_ENUM>
	{
		protected override String PropertyName
		{
			get { return "ActionType"; }
		}

		/// <summary>
		/// Called by the base DetermineType after the ActionType value has been converted to the
		/// enum; returning null is the only way to signal an unsupported action.
		/// </summary>
		protected override Type TryDetermineType(ADM_WEBUI_ACTION_TYPE_ENUM typeId)
		{
			switch (typeId)
			{
				// UNKNOWN is accepted and read as UnknownAction instead of being rejected, so only
				// values without a case fail.
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_UNKNOWN:
					return typeof (UnknownAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_CREATE_OBJECT:
					return typeof (CreateObjectAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_MODIFY_OBJECT:
					return typeof (ModifyObjectAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_COPY_OBJECT:
					return typeof (CopyObjectAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_VIEW_OBJECT:
					return typeof (ViewObjectAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_RESET_PASSWORD:
					return typeof (ResetPasswordAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_CHANGE_PASSWORD:
					return typeof (ChangePasswordAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_ENABLE_ACCOUNT:
					return typeof (EnableAccountAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_DISABLE_ACCOUNT:
					return typeof (DisableAccountAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_UNLOCK_ACCOUNT:
					return typeof (UnlockAccountAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_MOVE_OBJECT:
					return typeof (MoveObjectAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_ADD_MEMBER_TO_GROUP:
					return typeof (AddGroupMemberAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_REMOVE_MEMBER_FROM_GROUP:
					return typeof (RemoveGroupMemberAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_MANAGE_GROUP_MEMBERS:
					return typeof (ManageGroupMembersAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_DELETE_OBJECT:
					return typeof (DeleteObjectAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_CREATE_EXCHANGE_MAILBOX:
					return typeof (CreateExchangeMailboxAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_MODIFY_EXCHANGE_PROPS:
					return typeof (ModifyExchangePropertiesAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_MOVE_EXCHANGE_MAILBOX:
					return typeof (MoveExchangeMailboxAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_MODIFY_O365_PROPS:
					return typeof (ModifyO365PropertiesAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_SEND_SMS:
					return typeof (SendSmsAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_CUSTOM_COMMAND:
					return typeof (CustomCommandAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_EXTERNAL_LINK:
					return typeof (ExternalLinkAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_RESTORE_OBJECT:
					return typeof (RestoreObjectAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_CONVERT_MAILBOX:
					return typeof (ConvertMailboxAction);
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADSI_WEBUI_ACTION_RESET_MULTIFACTOR_AUTHENTICATION:
					return typeof (ResetMultifactorAuthenticationAction);
				// A new enum member is accepted only once it has a case here; until then the base
				// class rejects it with a BadRequest WebApiException naming the value and its
				// position.
				default:
					return null;
			}
		}
	}
}
