namespace Daldalio.Adaxes.BusinessRules
{
    using System;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.Backend;
    using Daldalio.Adaxes.CommandPipeline;
    using Daldalio.Adaxes.Directory.Serialization;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
    using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// <para>A base class for classes that define a business rule condition that checks whether a managed account is a member of a certain business unit.</para>
    /// </summary>
    [DirectorySerializable]
    public abstract class BusinessUnitMembershipConditionBase : ConditionBase
    {
        #region Implementation

        // Interop objects
        private IAdmBusinessUnit businessUnit = null;
        /// <summary>
        /// Defaults to "is a member" when neither a constructor nor deserialization sets the
        /// operator.
        /// </summary>
        private ADM_ISOPERATOR_ENUM isOperator = ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;

        /// <summary>
        /// Gets a description of the condition's purpose in the scope of the object.
        /// </summary>
        /// <param name="objectName">The object name.</param>
        /// <param name="forXml"><b>true</b> to obtain description used for XML objects; otherwise, <b>false</b>.</param>
        /// <returns>The description of the condition's purpose.</returns>
        protected abstract string GetDescriptionImpl(string objectName, bool forXml);

        /// <summary>
        /// Gets the object to check its business unit membership.
        /// </summary>
        /// <param name="command">The command for which the condition is checked.</param>
        /// <returns>The object to check.</returns>
        protected abstract IAdmTop GetObjectToCheckMembership(ICommand command);

        // Local variables
        private Guid businessUnitGuid = Guid.Empty;

        /// <summary>
        /// Initializes an instance of <see cref="BusinessUnitMembershipConditionBase"/>.
        /// </summary>
        protected BusinessUnitMembershipConditionBase()
            : base()
        {
        }

        /// <summary>
        /// Initializes an instance of <see cref="BusinessUnitMembershipConditionBase"/>.
        /// </summary>
        /// <param name="clientContext"><see cref="ClientContext"/> instance.</param>
        /// <param name="pipelined">Indicates whether to use pipelined interface instances.</param>
        protected BusinessUnitMembershipConditionBase(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Initializes an instance of <see cref="BusinessUnitMembershipConditionBase"/>.
        /// </summary>
        /// <param name="businessUnit">A business unit instance.</param>
        /// <param name="isOperator">Identifies the operator condition.</param>
        /// <param name="clientContext"><see cref="ClientContext"/> instance.</param>
        /// <param name="pipelined">Indicates whether to use pipelined interface instances.</param>
        protected BusinessUnitMembershipConditionBase(
            IAdmBusinessUnit businessUnit, ADM_ISOPERATOR_ENUM isOperator, ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
            // The operator is set before the business unit; the order has no effect because the
            // two setters touch separate fields.
            IsOperator = isOperator;
            // Goes through the setter so the stored GUID is cleared and the object becomes the
            // single source of the unit.
            BusinessUnit = businessUnit;
        }

        #region Overrides

        /// <summary>
        /// Gets a description of the condition's purpose in the scope of the object.
        /// </summary>
        /// <param name="objectName">The object name.</param>
        /// <returns>The description of the condition's purpose.</returns>
        public override string GetDescription(string objectName)
        {
            return GetDescriptionImpl(objectName, false);
        }

        /// <summary>
        /// Gets a description of what the business rule condition checks.
        /// </summary>
        /// <param name="objectName">The object name.</param>
        /// <returns>An XML document describing the condition.</returns>
        public override string GetDescriptionXml(string objectName)
        {
            // Same text as GetDescription, but XML-encoded and wrapped as a formatted-message
            // document.
            return FormattedMessageXml.BuildDocument(GetDescriptionImpl(objectName, true));
        }

        /// <summary>
        /// Tests if the condition is met for the managed account.
        /// </summary>
        /// <param name="command">The command for which to test the condition.</param>
        /// <returns><b>true</b> if the condition is met; otherwise, <b>false</b>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="command"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentException">The target object of the command is not set.</exception>
        public override bool Test(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            // A condition is only tested against a command with a target; a missing target is a
            // caller error, not a failed test.
            if (command.TargetObject == null)
            {
                throw new ArgumentException(
                    String.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Strings.ErrorTestConditionTargetObjectIsNullTemplate,
                        GetType().FullName));
            }

            IAdmBusinessUnit pipelinedBusinessUnit;
            try
            {
                // Pipelining is turned off for the membership check; the BusinessUnit getter
                // itself may bind lazily and throw.
                pipelinedBusinessUnit = AdsiHelper.GetPipelined(BusinessUnit, false);
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                // The business unit may have been deleted already
                if (exc.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                {
                    // A deleted unit has no members: "is not a member" holds, and "is a member"
                    // and unknown operators fail.
                    return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
                }

                throw;
            }

            if (pipelinedBusinessUnit == null)
            {
                // If it is undefined, than the managed account is not a member
                return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
            }

            var obj = GetObjectToCheckMembership(command);
            // A null object to check counts as not a member, not as an error.
            if (obj != null && pipelinedBusinessUnit.IsMember(obj))
            {
                return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
            }

            // Also reached with an unknown operator value, which then yields false in both
            // branches.
            return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
        }

        /// <summary>
        /// Gets the list of attributes whose value this rule compares within the command processing.
        /// </summary>
        /// <returns>The array of attribute names.</returns>
        protected override string[] GetInvolvedProperties()
        {
            // Membership depends on no attribute of the account, so no properties are reported.
            return null;
        }

        #region IEquatable<T> Members

        /// <summary>
        /// Determines whether this BusinessUnitMembershipCondition instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">The object to compare with the current BusinessUnitMembershipCondition instance.</param>
        /// <returns><b>true</b> if obj and this BusinessUnitMembershipCondition instance are the same type and represent the same value, otherwise <b>false</b>.</returns>
        public override bool Equals(object obj)
        {
            BusinessUnitMembershipConditionBase condition = obj as BusinessUnitMembershipConditionBase;
            if (condition == null)
            {
                return false;
            }

            Guid myGuid;
            try
            {
                // Reading the GUID may bind to the unit and fail if it was deleted; a deleted unit
                // then compares as Guid.Empty.
                myGuid = BusinessUnitGuid;
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                if (exc.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                {
                    myGuid = Guid.Empty;
                }
                else
                {
                    throw;
                }
            }

            Guid condGuid;
            try
            {
                // Same handling for the other condition, so two conditions that both point to
                // deleted units compare equal on GUID.
                condGuid = condition.BusinessUnitGuid;
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                if (exc.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                {
                    condGuid = Guid.Empty;
                }
                else
                {
                    throw;
                }
            }

            // holderId from the base, operator and unit GUID must all match.
            return base.Equals(obj) && IsOperator == condition.IsOperator && myGuid == condGuid;
        }

        /// <summary>
        /// Returns the hash code for this BusinessUnitMembershipCondition instance.
        /// </summary>
        /// <returns>A System.Int32 hash code based on key fields.</returns>
        public override int GetHashCode()
        {
            // Uses the same inputs as Equals, with the same fallback for deleted units, so equal
            // conditions hash alike.
            int code = base.GetHashCode() ^ IsOperator.GetHashCode();
            Guid myGuid;
            try
            {
                myGuid = BusinessUnitGuid;
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                if (exc.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
                {
                    myGuid = Guid.Empty;
                }
                else
                {
                    throw;
                }
            }

            // Empty GUID (no unit or deleted unit) adds nothing; Guid.Empty's hash would also give
            // the same result for all such conditions.
            if (myGuid != Guid.Empty)
            {
                code ^= myGuid.GetHashCode();
            }

            return code;
        }
        #endregion IEquatable<T> Members

        #endregion Overrides

        #region IAdmBusinessUnitMembershipCondition Members

        /// <summary>
        /// <para>[Supported in the read-only mode]</para>
        /// </summary>
        /// <include file='Adaxes.xml' path='AdaxesDocumentation/Pages/Members/Property[starts-with(@name, "BusinessUnitMembershipConditionBase.IsOperator_")]/Docs/*'/>
        [DirectorySerializableMember("adm-IsOperator")]
        public ADM_ISOPERATOR_ENUM IsOperator
        {
            get
            {
                return isOperator;
            }

            set
            {
                isOperator = value;
            }
        }

        /// <summary>
        /// <para>[Supported in the read-only mode]</para>
        /// </summary>
        /// <include file='Adaxes.xml' path='AdaxesDocumentation/Pages/Members/Property[starts-with(@name, "BusinessUnitMembershipConditionBase.BusinessUnit_")]/Docs/*'/>
        public IAdmBusinessUnit BusinessUnit
        {
            get
            {
                // Lazy binding: a condition loaded with only a GUID binds to the unit on first
                // access and caches it.
                if (businessUnit == null && businessUnitGuid != Guid.Empty)
                {
                    // Bind to the object
                    AdsPath path = new AdsPath("Adaxes", BackendInfo.Instance.Server, businessUnitGuid);
                    businessUnit = (IAdmBusinessUnit)AdmObjectBinder.BindToObject(path, ClientContext, Pipelined, null);
                }

                // The cached object is returned in the mode the condition was built with; callers
                // that need the plain interface unwrap it again.
                return AdsiHelper.GetPipelined(businessUnit, Pipelined);
            }

            set
            {
                businessUnit = AdsiHelper.GetPipelined(value, Pipelined);
                // Setting the object clears the GUID so the GUID getter gets it from the object
                // rather than from a stale value.
                businessUnitGuid = Guid.Empty;
            }
        }

        /// <summary>
        /// <para>[Supported in the read-only mode]</para>
        /// </summary>
        /// <include file='Adaxes.xml' path='AdaxesDocumentation/Pages/Members/Property[starts-with(@name, "BusinessUnitMembershipConditionBase.BusinessUnitGuid_")]/Docs/*'/>
        [DirectorySerializableMember("adm-BusinessUnitGuid")]
        public Guid BusinessUnitGuid
        {
            get
            {
                // A stored GUID wins and avoids a directory round trip; this keeps serialization
                // working when the unit can't be bound.
                if (businessUnitGuid != Guid.Empty)
                {
                    return businessUnitGuid;
                }

                if (BusinessUnit == null)
                {
                    return Guid.Empty;
                }

                // May throw a COMException if the unit no longer exists; callers here catch the
                // no-such-object case.
                return ((IAdmObject)AdsiHelper.GetPipelined(BusinessUnit, false)).ObjectInfo.ObjectGuid;
            }

            set
            {
                // Reset the business unit object in favor of its GUID
                BusinessUnit = null;
                // Order matters: the BusinessUnit setter clears the GUID, so the GUID must be
                // assigned after it.
                businessUnitGuid = value;
            }
        }
        #endregion IAdmBusinessUnitMembershipCondition Members

        #endregion Implementation

        #region Utilities

        /// <summary>
        /// Gets the business unit name.
        /// </summary>
        /// <param name="forXml">Specifies whether the name is to be used as a part of an XML document.</param>
        /// <returns>The business unit name or null.</returns>
        protected string GetBusinessUnitName(bool forXml)
        {
            IAdmBusinessUnit businessUnit;
            try
            {
                businessUnit = AdsiHelper.GetPipelined(BusinessUnit, false);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Any COM failure, not only deletion, yields null, so building a description never
                // throws on binding errors.
                return null;
            }

            if (businessUnit == null)
            {
                return null;
            }

            ObjectNameFormattingOptions options = ObjectNameFormattingOptions.UseObjectTypeName | ObjectNameFormattingOptions.IncludeParentPath;
            if (forXml)
            {
                // XML encoding is requested from the formatter here, so callers must not encode
                // the name again.
                options |= ObjectNameFormattingOptions.FormattedMessageXml;
            }

            return ObjectNameHelper.GetConfigObjectName(businessUnit, options, "BusinessUnits");
        }

        /// <summary>
        /// Gets the string representation of the business unit membership operator.
        /// </summary>
        /// <param name="forXml">Specifies whether the resulting string is to be used as a part of an XML document.</param>
        /// <returns>The operator string representation.</returns>
        protected string GetOperatorName(bool forXml)
        {
            string res;
            // Only the "is member" text is XML-encoded below; the other two branches return the
            // resource text directly.
            if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
            {
                res = ConditionNameTemplates.BusinessUnitConditionDescriptionIsMember;
            }
            else if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT)
            {
                return ConditionNameTemplates.BusinessUnitConditionDescriptionIsNotMember;
            }
            else
            {
                return ConditionNameTemplates.BusinessUnitConditionDescriptionUnknownOperator;
            }

            res = forXml ? FormattedMessageUtils.XmlEncode(res, null) : res;
            return res;
        }

        #endregion Utilities
    }
}
