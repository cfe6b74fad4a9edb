/*
 * Represents the stored form of any business-rule condition class listed in its
 * DirectoryObjectType attributes. AdmBusinessRuleConditionHelper converts between this object and
 * a concrete IAdmCondition. GetCondition builds a condition from the current attributes, and
 * SetCondition serializes one back. The holder id is kept only in memory and handed to each
 * condition that GetCondition builds. The pipelined wrapper reads and writes this same field.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
    // Every listed directory class is handled by this one type. The concrete condition behaviour
    // is chosen later, from the object's class, when GetCondition asks ConditionFactory for an
    // implementation.
    [DirectoryObjectType("adm-AccountOptionsCondition")]
    [DirectoryObjectType("adm-AccountPasswordExpirationCondition")]
    [DirectoryObjectType("adm-AccountStatusCondition")]
    [DirectoryObjectType("adm-AttributeChangedCondition")]
    [DirectoryObjectType("adm-AttributeOperatorValueCondition")]
    [DirectoryObjectType("adm-BusinessUnitMembershipCondition")]
    [DirectoryObjectType("adm-DestinationLocationCondition")]
    [DirectoryObjectType("adm-DirectoryTypeCondition")]
    [DirectoryObjectType("adm-GroupMembershipCondition")]
    [DirectoryObjectType("adm-InactiveAccountCondition")]
    [DirectoryObjectType("adm-LocationCondition")]
    [DirectoryObjectType("adm-MailboxEnabledCondition")]
    [DirectoryObjectType("adm-MailEnabledCondition")]
    [DirectoryObjectType("adm-MemberAttributeOperatorValueCondition")]
    [DirectoryObjectType("adm-MemberBusinessUnitMembershipCondition")]
    [DirectoryObjectType("adm-MemberGroupMembershipCondition")]
    [DirectoryObjectType("adm-MemberSpecificObjectCondition")]
    [DirectoryObjectType("adm-O365LicenseCondition")]
    [DirectoryObjectType("adm-ObjectExistsCondition")]
    [DirectoryObjectType("adm-OperationResultCondition")]
    [DirectoryObjectType("adm-ParameterOperatorValueCondition")]
    [DirectoryObjectType("adm-ScriptCondition")]
    [DirectoryObjectType("adm-SpecificObjectCondition")]
    [DirectoryObjectType("adm-TrusteeBusinessUnitCondition")]
    [DirectoryObjectType("adm-TrusteeMembershipCondition")]
    [DirectoryObjectType("adm-TrusteeOwnerCondition")]
    [DirectoryObjectType("adm-TrusteeRoleCondition")]
    [DirectoryObjectType("adm-TrusteeUserCondition")]
    [DirectoryObjectType("adm-HasM365AccountCondition")]
    public class AdmBusinessRuleCondition : AdmContainer, IAdmBusinessRuleCondition, IHolderInfo
    {
        // Set only through HolderId and never written with Put, so it doesn't reach the directory.
        // A freshly loaded instance starts with null.
        private string holderId;

        public AdmBusinessRuleCondition()
        {}

        public AdmBusinessRuleCondition(AdmObjectInfo objectInfo, AdmSearchResult entry) : base(objectInfo, entry)
        {}

        #region IAdmBusinessRuleCondition

        public IAdmCondition GetCondition()
        {
            // Each call returns a new condition built from the attributes as they currently stand.
            // Edits made to that condition are stored only when it is passed back to SetCondition.
            return AdmBusinessRuleConditionHelper.GetCondition(this, this.holderId);
        }

        public void SetCondition(IAdmCondition condition)
        {
            // The condition serializes itself onto this object. A condition that can't serialize
            // itself causes an exception before anything is written.
            AdmBusinessRuleConditionHelper.SetCondition(this, condition);
        }

        #endregion IAdmBusinessRuleCondition

        #region IHolderInfo
        public string HolderId
        {
            get { return this.holderId; }
            set { this.holderId = value; }
        }
        #endregion IHolderInfo

        // One static instance shared by every condition object. It pairs the pipelined wrapper
        // type with the interface it exposes.
        private static readonly AdmObjectTypeInfo objectTypeInfo =
            new AdmObjectTypeInfo(typeof (AdmBusinessRuleConditionPipelined), typeof (IAdmBusinessRuleCondition));

        public override AdmObjectTypeInfo ObjectTypeInfo
        {
            get { return objectTypeInfo; }
        }

        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmBusinessRuleConditionPipelined(this);
        }
    }
}
