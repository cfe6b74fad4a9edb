/*
 * COM-visible pipelined counterpart of AdmBusinessRuleCondition. It calls the same helpers with
 * this wrapper as the directory object. It forwards the holder id to the wrapped non-pipelined
 * object, so both views share one value.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
    [ComVisible(true)]
    public class AdmBusinessRuleConditionPipelined : AdmContainerPipelined, IAdmBusinessRuleCondition, IHolderInfo
    {
        public AdmBusinessRuleConditionPipelined(AdmBusinessRuleCondition nonPipelinedObject) : base(nonPipelinedObject)
        {}

        #region IAdmBusinessRuleCondition

        public IAdmCondition GetCondition()
        {
            return AdmBusinessRuleConditionHelper.GetCondition(this, this.HolderId);
        }

        public void SetCondition(IAdmCondition condition)
        {
            AdmBusinessRuleConditionHelper.SetCondition(this, condition);
        }

        #endregion IAdmBusinessRuleCondition

        #region IHolderInfo
        public string HolderId
        {
            // The cast needs the wrapped object to implement IHolderInfo. The constructor accepts
            // only AdmBusinessRuleCondition, which does.
            get { return ((IHolderInfo) NonPipelinedObject).HolderId; }
            set { ((IHolderInfo) NonPipelinedObject).HolderId = value; }
        }
        #endregion IHolderInfo
    }
}
