/*
 * Describes a convert-mailbox Web UI action. It adds to the TargetObjectAction base the mailbox
 * type to convert to and a fixed action type.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
using Interop.Adsi;

using Interop.Adsi.Management.WebUI.Actions;

using Parts;


	public class ConvertMailboxAction : TargetObjectAction
{
	ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType;

	public ConvertMailboxAction(
		string id,
		string displayName,
		bool enabled,
		string description,
		string confirmation,
		bool isCustomConfirmationEnabled,
		int iconIndex,
		TargetObjectSelection targetObjectSelection,
		ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType,
		AccessControlSettings accessControl)
		: base(id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled,
		iconIndex, targetObjectSelection, accessControl)
	{
		// The value is stored as given with no range check, so an integer cast to the enum that
		// matches no named member is kept and returned by MailboxType.
		this.mailboxType = mailboxType;
	}

	public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
	{
		get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CONVERT_MAILBOX; }
	}

	public ADM_MAILBOXTYPEFORCONVERSION_ENUM MailboxType
	{
		get { return mailboxType; }
	}
}
}
