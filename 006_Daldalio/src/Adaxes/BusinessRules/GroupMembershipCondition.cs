using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
    /// <summary>
    /// Checks group membership.
    /// </summary>
    [Guid("AAE1D61B-0D24-4fc5-8DE0-D0E10DFD85FE")]
    [DirectorySerializable]
    [ComVisible(true)]
    public class GroupMembershipCondition : GroupMembershipConditionBase, IAdmGroupMembershipCondition,
            IAdmGroupMembershipCondition2
    {
        /// <summary>
        /// Parameterless constructor; it must be kept.
        /// </summary>
        public GroupMembershipCondition()
        {
        }

        /// <summary>
        /// This (ClientContext, bool) signature is the one ConditionFactory.Create invokes through
        /// Activator.
        /// </summary>
        public GroupMembershipCondition(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Creates new instance of the condition.
        /// </summary>
        /// <param name="group">Group to check membership in.</param>
        /// <param name="isOperator">Specifies relation between TargetObject and Group.</param>
        /// <param name="checkDirectMembersOnly">Specifies whether inherited membership will be taken into account or not.</param>
        /// <param name="clientContext">Current client context.</param>
        /// <param name="pipelined">
        /// Specifies whether this condition will be used in a command pipeline or not.
        /// This value is taken into account while creating initial node of the
        /// <see cref="Daldalio.Adaxes.Utils.ExpressionTree"/> built from the business rule
        /// which contains this condition.
        /// </param>
        public GroupMembershipCondition(
            IADsGroup group, ADM_ISOPERATOR_ENUM isOperator,
            bool checkDirectMembersOnly, ClientContext clientContext, bool pipelined)
            : base(group, isOperator, checkDirectMembersOnly, clientContext, pipelined)
        {
        }

        /// <summary>
        /// Gets the WhatIsChecked object's description. Used by Administration Console.
        /// </summary>
        public override string WhatIsChecked
        {
            get
            {
                return ConditionNameTemplates.GroupMembershipConditionWhatIsChecked;
            }
        }

        /// <summary>
        /// Has no body; it only satisfies the IAdmGroupMembershipCondition2 interface.
        /// </summary>
        public void PingIAdmGroupMembershipCondition2()
        {
            // Do Nothing
        }

        /// <summary>
        /// The description template is chosen by whether a group name and an object name are
        /// present. With neither, only the operator is shown.
        /// </summary>
        protected override string GetDescriptionImpl(string objectName, string groupName, bool forXml)
        {
            string operatorName = GetOperatorName(forXml);

            if (string.IsNullOrEmpty(groupName))
            {
                if (string.IsNullOrEmpty(objectName))
                {
                    return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        ConditionNameTemplates.GroupMembershipConditionDescriptionNoGroupTemplate, operatorName);
                }

                return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    ConditionNameTemplates.GroupMembershipConditionDescriptionNoGroupWithObjectNameTemplate,
                    objectName, operatorName);
            }

            if (string.IsNullOrEmpty(objectName))
            {
                return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    ConditionNameTemplates.GroupMembershipConditionDescriptionTemplate, operatorName, groupName);
            }

            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                ConditionNameTemplates.GroupMembershipConditionDescriptionWithObjectNameTemplate,
                objectName, operatorName, groupName);
        }

        /// <summary>
        /// A null command yields null rather than throwing. The object checked is the command's
        /// target itself. The false flag is passed straight to AdmObjectWithParentGroups.
        /// </summary>
        internal override AdmObjectWithParentGroups GetObjectToCheckMembership(ICommand command)
        {
            if (command == null)
            {
                return null;
            }

            return new AdmObjectWithParentGroups(command.TargetObject, false);
        }

        /// <summary>
        /// Checks whether two conditions have the equal data.
        /// </summary>
        /// <param name="obj">
        /// <see cref="GroupMembershipCondition"/> to compare.
        /// </param>
        /// <returns>
        /// <c>true</c> if objects are equal; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Rejects other types, including other GroupMembershipConditionBase subclasses. The
            // remaining state is then compared in the base class.
            return obj is not GroupMembershipCondition ? false : base.Equals(obj);
        }
        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The text depends both on the operator and on whether only direct membership is checked.
        /// Any value other than EQ or NEQ gets the unknown-operator text.
        /// </summary>
        private string GetOperatorName(bool forXml)
        {
            string operatorName;

            if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
                operatorName = CheckDirectMembersOnly ? ConditionNameTemplates.GroupMembershipConditionDescriptionIsDirectMember : ConditionNameTemplates.GroupMembershipConditionDescriptionIsMember;
            else if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT)
                operatorName = CheckDirectMembersOnly ? ConditionNameTemplates.GroupMembershipConditionDescriptionIsNotDirectMember : ConditionNameTemplates.GroupMembershipConditionDescriptionIsNotMember;
            else
                operatorName = ConditionNameTemplates.GroupMembershipConditionDescriptionUnknownOperator;

            // XML-encoded only for the XML description so that the text is not escaped twice in
            // the plain form.
            operatorName = forXml ? FormattedMessageUtils.XmlEncode(operatorName, null) : operatorName;

            return operatorName;
        }
    }
}
