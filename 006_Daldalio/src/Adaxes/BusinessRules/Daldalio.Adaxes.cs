namespace Daldalio.Adaxes.BusinessRules
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.CommandPipeline;
    using Daldalio.Adaxes.Directory.Serialization;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
    using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// <para>Defines a business rule condition that checks whether a managed account is a member of a certain business unit.</para>
    /// </summary>
    [Guid("09BA4DC8-8647-4D90-9432-736C539BCEC5")]
    [ComVisible(true)]
    [DirectorySerializable]
    public class BusinessUnitMembershipCondition : BusinessUnitMembershipConditionBase, IAdmBusinessUnitMembershipCondition
    {
        /// <summary>
        /// Initializes an instance of <see cref="BusinessUnitMembershipCondition"/>.
        /// </summary>
        public BusinessUnitMembershipCondition()
            : base()
        {
        }

        /// <summary>
        /// Initializes an instance of <see cref="BusinessUnitMembershipCondition"/>.
        /// </summary>
        /// <param name="clientContext">The <see cref="ClientContext"/> object.</param>
        /// <param name="pipelined">Indicates whether pipelined properties should be used.</param>
        public BusinessUnitMembershipCondition(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Initializes an instance of <see cref="BusinessUnitMembershipCondition"/>.
        /// </summary>
        /// <param name="businessUnit">The business unit.</param>
        /// <param name="isOperator">Specifies whether the managed account should be a member of the business unit.</param>
        /// <param name="clientContext">The <see cref="ClientContext"/> object.</param>
        /// <param name="pipelined">Indicates whether pipelined properties should be used.</param>
        public BusinessUnitMembershipCondition(
            IAdmBusinessUnit businessUnit, ADM_ISOPERATOR_ENUM isOperator, ClientContext clientContext, bool pipelined)
            : base(businessUnit, isOperator, clientContext, pipelined)
        {
        }

        #region Overrides

        /// <summary>
        /// Gets a description of what the business rule condition checks.
        /// </summary>
        public override string WhatIsChecked
        {
            get { return ConditionNameTemplates.BusinessUnitMembershipConditionWhatIsChecked; }
        }

        /// <summary>
        /// Gets a description of the condition's purpose in the scope of the managed account.
        /// </summary>
        /// <param name="objectName">The name of the managed account.</param>
        /// <param name="forXml"><b>true</b> to obtain description used for XML objects; otherwise, <b>false</b>.</param>
        /// <returns>The description of the condition's purpose.</returns>
        protected override string GetDescriptionImpl(string objectName, bool forXml)
        {
            // Null or empty when the business unit can't be bound or read, for example after it
            // was deleted; a placeholder is shown instead so the template never gets an empty
            // slot.
            string businessUnitName = GetBusinessUnitName(forXml);
            if (String.IsNullOrEmpty(businessUnitName))
            {
                // The placeholder goes through the same enclosing as a real name, so XML output
                // stays well formed in both cases.
                businessUnitName = FormattedMessageUtils.EncloseObjectName(Strings.NotAvailable, forXml);
            }

            // Only the account name is encoded here; the business unit name and operator name are
            // already encoded for XML by their helpers, so encoding them again would double-escape
            // them.
            if (forXml && !String.IsNullOrEmpty(objectName))
            {
                objectName = FormattedMessageUtils.XmlEncode(objectName, null);
            }

            string operatorName = GetOperatorName(forXml);

            // With no account name, for example when ToString passes null, the shorter template is
            // used and takes two arguments instead of three.
            if (String.IsNullOrEmpty(objectName))
            {
                return String.Format(
                    CultureInfo.CurrentCulture,
                    ConditionNameTemplates.BusinessUnitMembershipConditionDescriptionTemplate,
                    operatorName,
                    businessUnitName);
            }
            else
            {
                return String.Format(
                    CultureInfo.CurrentCulture,
                    ConditionNameTemplates.BusinessUnitMembershipConditionDescriptionWithObjectNameTemplate,
                    objectName,
                    operatorName,
                    businessUnitName);
            }
        }

        /// <summary>
        /// Gets the object to check its business unit membership.
        /// </summary>
        /// <param name="command">The command for which the condition is checked.</param>
        /// <returns>The managed account.</returns>
        protected override IAdmTop GetObjectToCheckMembership(ICommand command)
        {
            // Null-tolerant; the base Test already rejects a null command or target, and it treats
            // a null result as "not a member".
            return command?.TargetObject;
        }

        #region IEquatable<T> Members

        /// <summary>
        /// Determines whether this BusinessUnitMembershipCondition instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">The object to compare with the current BusinessUnitMembershipCondition instance.</param>
        /// <returns><b>true</b> if obj and this BusinessUnitMembershipCondition instance are the same type and represent the same value, otherwise <b>false</b>.</returns>
        public override bool Equals(object obj)
        {
            // Rejects sibling subclasses of the shared base, so two conditions with the same unit
            // and operator but different classes never compare equal.
            if (!(obj is BusinessUnitMembershipCondition))
            {
                return false;
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Returns the hash code for this BusinessUnitMembershipCondition instance.
        /// </summary>
        /// <returns>A System.Int32 hash code based on key fields.</returns>
        public override int GetHashCode()
        {
            // Equal objects still share a hash code because Equals only narrows the base test.
            return base.GetHashCode();
        }
        #endregion IEquatable<T> Members

        #endregion Overrides
    }
}
