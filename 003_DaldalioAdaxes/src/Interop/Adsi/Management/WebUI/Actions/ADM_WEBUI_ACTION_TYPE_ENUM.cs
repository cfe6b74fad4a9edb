/*
 * Defines the set of web interface action kinds as a COM-visible enumeration whose members carry
 * consecutive integer values.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Exposes the enum to COM clients, which see its members only as integers.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_ACTION_TYPE_ENUM
    {
        /// <summary>
        /// Zero is the enum's default value. Each later member is one more than the previous, so
        /// CREATE_OBJECT is 1 and MODIFY_OBJECT is 2.
        /// </summary>
        ADM_WEBUI_ACTION_TYPE_UNKNOWN = 0,
        ADM_WEBUI_ACTION_TYPE_CREATE_OBJECT,
        ADM_WEBUI_ACTION_TYPE_MODIFY_OBJECT,
        ADM_WEBUI_ACTION_TYPE_COPY_OBJECT,
        ADM_WEBUI_ACTION_TYPE_VIEW_OBJECT,
        ADM_WEBUI_ACTION_TYPE_RESET_PASSWORD,
        ADM_WEBUI_ACTION_TYPE_CHANGE_PASSWORD,
        ADM_WEBUI_ACTION_TYPE_ENABLE_ACCOUNT,
        ADM_WEBUI_ACTION_TYPE_DISABLE_ACCOUNT,
        ADM_WEBUI_ACTION_TYPE_UNLOCK_ACCOUNT,
        ADM_WEBUI_ACTION_TYPE_MOVE_OBJECT,
        ADM_WEBUI_ACTION_TYPE_ADD_GROUP_MEMBER,
        ADM_WEBUI_ACTION_TYPE_REMOVE_GROUP_MEMBER,
        ADM_WEBUI_ACTION_TYPE_MANAGE_GROUP_MEMBERS,
        ADM_WEBUI_ACTION_TYPE_DELETE_OBJECT,
        ADM_WEBUI_ACTION_TYPE_CREATE_EXCHANGE_MAILBOX,
        ADM_WEBUI_ACTION_TYPE_MODIFY_EXCHANGE_PROPERTIES,
        ADM_WEBUI_ACTION_TYPE_MOVE_EXCHANGE_MAILBOX,
        ADM_WEBUI_ACTION_TYPE_MODIFY_O365_PROPERTIES,
        ADM_WEBUI_ACTION_TYPE_SEND_SMS,
        ADM_WEBUI_ACTION_TYPE_CUSTOM_COMMAND,
        ADM_WEBUI_ACTION_TYPE_EXTERNAL_LINK,
        ADM_WEBUI_ACTION_TYPE_RESTORE_OBJECT,
        ADM_WEBUI_ACTION_TYPE_CONVERT_MAILBOX,
        /// <summary>
        /// This member ends up as 24. Inserting or reordering members above it renumbers every
        /// later member.
        /// </summary>
        ADM_WEBUI_ACTION_TYPE_RESET_MULTIFACTOR_AUTHENTICATION,
    };
}
