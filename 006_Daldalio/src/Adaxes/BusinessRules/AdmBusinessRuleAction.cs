/*
 * Represents the stored form of any business-rule action class listed in its DirectoryObjectType
 * attributes. The execution options map to an integer attribute. Approval state and approvers are
 * read and written through BusinessRuleActionApprovalHelper. AdmBusinessRuleActionHelper converts
 * between this object and a concrete IAdmAction. The holder id is kept only in memory and passed
 * to each action that GetAction builds. The pipelined wrapper reads and writes this same field.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
	#region AdmBusinessRuleAction

    // Every listed directory class is handled by this one type. The concrete action behaviour is
    // chosen later, from the object's class, when GetAction asks ActionFactory for an
    // implementation.
    [DirectoryObjectType("adm-ApprovalRequestInfoAction")]
    [DirectoryObjectType("adm-CancelMeetingsAction")]
    [DirectoryObjectType("adm-CancelOperationAction")]
    [DirectoryObjectType("adm-ChangeGroupMembershipAction")]
    [DirectoryObjectType("adm-ChangePasswordAction")]
    [DirectoryObjectType("adm-ComparePropertyAction")]
    [DirectoryObjectType("adm-ConvertMailboxAction")]
    [DirectoryObjectType("adm-CopyMoveAction")]
    [DirectoryObjectType("adm-CreateHomeDirectoryAction")]
    [DirectoryObjectType("adm-CreateObjectAction")]
    [DirectoryObjectType("adm-CustomCommandAction")]
    [DirectoryObjectType("adm-DeleteHomeDirectoryAction")]
    [DirectoryObjectType("adm-DeleteHomeDirectoryShareAction")]
    [DirectoryObjectType("adm-DeleteObjectAction")]
    [DirectoryObjectType("adm-ExchangeTaskAction")]
    [DirectoryObjectType("adm-ExportExchangeMailboxAction")]
    [DirectoryObjectType("adm-GenerateReportAction")]
    [DirectoryObjectType("adm-GetPropertiesAction")]
    [DirectoryObjectType("adm-LyncEnableDisableAction")]
    [DirectoryObjectType("adm-ModifyO365AccountAction")]
    [DirectoryObjectType("adm-RevokeM365SignInSessionsAction")]
    [DirectoryObjectType("adm-MoveExchangeMailboxAction")]
    [DirectoryObjectType("adm-MoveHomeDirectoryAction")]
    [DirectoryObjectType("adm-ProcessSearchResultsAction")]
    [DirectoryObjectType("adm-ReportDocumentAction")]
    [DirectoryObjectType("adm-RequestApprovalAction")]
    [DirectoryObjectType("adm-RestoreDeletedObjectAction")]
    [DirectoryObjectType("adm-ResetPasswordAction")]
    [DirectoryObjectType("adm-ResetMfaAction")]
    [DirectoryObjectType("adm-RunScriptAction")]
    [DirectoryObjectType("adm-ScheduledTaskAction")]
    [DirectoryObjectType("adm-SearchAction")]
    [DirectoryObjectType("adm-SelfScheduleReportAction")]
    [DirectoryObjectType("adm-SendMailNotificationAction")]
    [DirectoryObjectType("adm-SendSmsAction")]
    [DirectoryObjectType("adm-SetAccountOptionsAction")]
    [DirectoryObjectType("adm-SetExchangeMailParametersAction")]
	[DirectoryObjectType("adm-SetPropertiesAction")]
	[DirectoryObjectType("adm-ShareHomeDirectoryAction")]
	[DirectoryObjectType("adm-UnlockAccountAction")]
	[DirectoryObjectType("adm-ArchiveHomeDirectoryAction")]
    [DirectoryObjectType("adm-BuildReportOverviewAction")]
	public class AdmBusinessRuleAction : AdmContainer, IAdmBusinessRuleAction, IHolderInfo
	{
        // Set only through HolderId and never written with Put, so it doesn't reach the directory.
        // A freshly loaded instance starts with null.
        private string holderId;

        public AdmBusinessRuleAction()
        {}

		public AdmBusinessRuleAction(AdmObjectInfo objectInfo, AdmSearchResult entry)
			:base(objectInfo, entry)
		{}

        #region IAdmBusinessRuleAction

        public ADM_ACTIONEXECUTIONOPTIONS_ENUM ExecutionOptions
        {
            // The attribute is stored as an integer and cast to the enum on read. The setter
            // stores the enum's integer value.
            get { return (ADM_ACTIONEXECUTIONOPTIONS_ENUM)Get("adm-ExecutionOptions"); }
            set { this.Put("adm-ExecutionOptions", (int) value); }
        }

        public bool ApprovalRequired
        {
            get { return BusinessRuleActionApprovalHelper.IsApprovalRequired(this); }
        }

        public IAdmAction GetAction()
		{
            // Each call builds a new action from the attributes as they currently stand. Changes
            // made to the returned action are stored only when it is passed back to SetAction.
            return AdmBusinessRuleActionHelper.GetAction(this, HolderId);
		}

        public void SetAction(IAdmAction action)
        {
            // The action serializes its own settings onto this object. An action that can't
            // serialize itself causes an exception before anything is written.
            AdmBusinessRuleActionHelper.SetAction(this, action);
        }

        public IAdmRequestApproversInfo GetApproversInfo()
        {
            return BusinessRuleActionApprovalHelper.GetApproversInfo(this);
        }

        public void SetApproversInfo(IAdmRequestApproversInfo info)
        {
            BusinessRuleActionApprovalHelper.SetApproversInfo(this, info);
        }

        #endregion IAdmBusinessRuleAction

        #region IHolderInfo
        public string HolderId
        {
            get { return this.holderId; }
            set { this.holderId = value; }
        }
        #endregion IHolderInfo

        // One static instance shared by every action object. It pairs the pipelined wrapper type
        // with the interface it exposes.
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof (AdmBusinessRuleActionPipelined), typeof (IAdmBusinessRuleAction));

        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmBusinessRuleActionPipelined(this);
        }
	}

	#endregion
}
