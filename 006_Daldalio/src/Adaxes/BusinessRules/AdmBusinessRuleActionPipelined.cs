/*
 * COM-visible pipelined counterpart of AdmBusinessRuleAction. Each member calls the same helpers
 * but passes this wrapper as the directory object, so reads and writes go through the pipelined
 * base type. The holder id isn't stored here. It is forwarded to the wrapped non-pipelined object,
 * so both views share one value.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
	[ComVisible(true)]
    public class AdmBusinessRuleActionPipelined : AdmContainerPipelined, IAdmBusinessRuleAction, IHolderInfo
    {
		public AdmBusinessRuleActionPipelined(AdmBusinessRuleAction nonPipelinedObject)
            : base(nonPipelinedObject)
		{}

        #region IAdmBusinessRuleAction

        public ADM_ACTIONEXECUTIONOPTIONS_ENUM ExecutionOptions
        {
            get { return (ADM_ACTIONEXECUTIONOPTIONS_ENUM)Get("adm-ExecutionOptions"); }
            set { Put("adm-ExecutionOptions", (int)value); }
        }

        public bool ApprovalRequired
        {
            get { return BusinessRuleActionApprovalHelper.IsApprovalRequired(this); }
        }

        public IAdmAction GetAction()
        {
            return AdmBusinessRuleActionHelper.GetAction(this, this.HolderId);
        }

        public void SetAction(IAdmAction action)
        {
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
            // The cast needs the wrapped object to implement IHolderInfo. The constructor accepts
            // only AdmBusinessRuleAction, which does.
            get { return ((IHolderInfo) NonPipelinedObject).HolderId; }
            set { ((IHolderInfo) NonPipelinedObject).HolderId = value; }
        }
        #endregion IHolderInfo
    }
}
