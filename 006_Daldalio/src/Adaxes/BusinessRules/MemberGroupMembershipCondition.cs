using System;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
    /// <summary>
    /// Condition to check if object has the specified group in membership
    /// </summary>
    [Guid("CE30BF69-86EE-441C-A7F5-D23AE7528455")]
    [DirectorySerializable]
    [ComVisible(true)]
    public class MemberGroupMembershipCondition : GroupMembershipConditionBase, 
                                                  IAdmMemberGroupMembershipCondition
    {
        /// <summary>
        /// Create a new instance of the condition
        /// </summary>
        public MemberGroupMembershipCondition()
        {
        }

        /// <summary>
        /// Create a new instance of the condition
        /// </summary>
        /// <param name="clientContext"></param>
        /// <param name="pipelined"></param>
        public MemberGroupMembershipCondition(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Create a new instance of the condition
        /// </summary>
        /// <param name="group"></param>
        /// <param name="isOperator"></param>
        /// <param name="checkDirectMembersOnly"></param>
        /// <param name="clientContext"></param>
        /// <param name="pipelined"></param>
        public MemberGroupMembershipCondition(IADsGroup group, ADM_ISOPERATOR_ENUM isOperator, bool checkDirectMembersOnly, ClientContext clientContext, bool pipelined) : base(group, isOperator, checkDirectMembersOnly, clientContext, pipelined)
        {
        }
        
        /// <summary>
        /// Get what the condition checks
        /// </summary>
        public override string WhatIsChecked
        {
            get
            {
                return ConditionNameTemplates.MemberGroupMembershipConditionWhatIsChecked;
            }
        }

        /// <summary>
        /// Ping the interface to detect if the business rule supports the new interface and a new action
        /// </summary>
        public void PingIAdmGroupMembershipCondition2()
        {
        }

        /// <summary>
        /// Build a description
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="groupName"></param>
        /// <param name="forXml"></param>
        /// <returns></returns>
        protected override string GetDescriptionImpl(string objectName, string groupName, bool forXml)
        {
            string operatorName = GetOperatorName(forXml);

            // Without a group name, the template that omits the group is used.
            if (string.IsNullOrEmpty(groupName))
            {
                return string.Format(CultureInfo.CurrentCulture, ConditionNameTemplates.MemberGroupMembershipConditionDescriptionNoGroupTemplate, operatorName);
            }

            return string.Format(CultureInfo.CurrentCulture, ConditionNameTemplates.MemberGroupMembershipConditionDescriptionTemplate, operatorName, groupName);
        }

        /// <summary>
        /// Retrieve the object the condition depends on
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        internal override AdmObjectWithParentGroups GetObjectToCheckMembership(ICommand command)
        {
            if (command == null)
            {
                return null;
            }

            string groupActionKey = "member";

            object[] memberPropertyValues;
            // Exactly one member DN from the group action is required. With none or several, null
            // is returned and no membership can be checked.
            if (!TryGetPropertyValuesFromAction(command, groupActionKey, CreatePropertyValueRetrieverOptions.ActionOnlyPropertyValue, out memberPropertyValues)
                ||
                memberPropertyValues.Length != 1)
            {
                // The member's DN could not be obtained
                return null;
            }

            string memberDn = (string)memberPropertyValues[0];

            IAdmObject memberObject;
            try
            {
                // A bind failure on the member gives null instead of an exception.
                memberObject = AdmObjectBinder.BindToObject(new AdsPath(null, memberDn), null, false, null);
            }
            catch
            {
                // The object could not be retrieved
                return null;
            }

            // The member is wrapped so its parent groups can be examined; the second argument is
            // passed as false.
            return new AdmObjectWithParentGroups(memberObject, false);
        }

        /// <summary>
        /// Compare two instances of the condition
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // The type check makes this condition unequal to other group membership conditions
            // with the same settings.
            if (!(obj is MemberGroupMembershipCondition))
            {
                return false;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Get a hash code of the condition instance
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private string GetOperatorName(bool forXml)
        {
            string operatorName;
            // The wording depends on both the operator and whether only direct membership counts.
            // An unknown operator gets its own text instead of throwing.
            if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
            {
                operatorName = CheckDirectMembersOnly ? ConditionNameTemplates.TrusteeMembershipConditionDescriptionIsDirectMember : ConditionNameTemplates.TrusteeMembershipConditionDescriptionIsMember;
            }
            else if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT)
            {
                operatorName = CheckDirectMembersOnly ? ConditionNameTemplates.TrusteeMembershipConditionDescriptionIsNotDirectMember : ConditionNameTemplates.TrusteeMembershipConditionDescriptionIsNotMember;
            }
            else
            {
                operatorName = ConditionNameTemplates.TrusteeMembershipConditionDescriptionUnknownOperator;
            }
            // Only this text is XML-encoded here; groupName is inserted as it is passed in.
            operatorName = forXml ? FormattedMessageUtils.XmlEncode(operatorName, null) : operatorName;
            return operatorName;
        }
    }
}
