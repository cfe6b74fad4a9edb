/*
 * Holds the settings of a mail-enabled group as named entries added to the inherited Parameters
 * collection. There are two integer restrictions, three boolean flags and an expansion server
 * reference, each created with an attribute name string. Every setting is a pair of properties:
 * one casts the stored entry to its concrete type to read or write the value, the other gets or
 * sets its ModificationEnabled flag. The join and depart getters report a stored -1 as the CLOSED
 * member. SynchronizeWithExchangeVersions runs the base synchronization, then resets both
 * restrictions when the target versions hold nothing at or after Exchange 2010 and no unknown
 * version.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Represents Exchange mail-enabled group parameters.
    /// </summary>
    [Serializable]
    [Guid("C3423FD9-70FC-4167-AA78-0FEA84579AFB"), ComVisible(true)]
    [ProgId("Adaxes.AdmExchangeMailGroupParameters")]
    public class AdmExchangeMailGroupParameters : AdmExchangeMailParameters, IAdmExchangeMailGroupParameters
    {
        #region Static region
        /// <summary>
        /// Keys used by the constructor's Add calls and by every accessor. A mismatch between the
        /// two would make the lookups fail.
        /// </summary>
        private const string MemberDepartRestrictionName = "MemberDepartRestriction";
        private const string MemberJoinRestrictionName = "MemberJoinRestriction";
        private const string ReportToManagerName = "ReportToManager";
        private const string ReportToOriginatorName = "ReportToOriginator";
        private const string SendOofMessageToOriginatorName = "SendOofMessageToOriginator";
        private const string ExpansionServerName = "ExpansionServer";
        #endregion

        #region Constructors/destructors region
        /// <summary>
        /// Passes ADM_EXCHANGE_UNKNOWN as the version, so the same six entries are registered as
        /// with an explicit version.
        /// </summary>
        public AdmExchangeMailGroupParameters()
            : this(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN)
        {
        }
        /// <exception cref="T:Daldalio.Adaxes.Adsi.Exchange.Resources.ArgumentsExceptionsMessages.ExchangeVersionArgNull">is null.</exception>
        /// <exception cref="T:Daldalio.Adaxes.Adsi.Exchange.Resources.ArgumentsExceptionsMessages.ExchangeVersionArgMoreThanOne">contains more than one element.</exception>
        /// <exception cref="T:Daldalio.Adaxes.Adsi.Exchange.Resources.ArgumentsExceptionsMessages.ExchangeVersionArgContainsIncorrectValues">contains incorrect values.</exception>
        public AdmExchangeMailGroupParameters(ADM_EXCHANGE_VERSION exchangeVersionArg)
            : base(exchangeVersionArg)
        {
            // The join and depart restrictions are stored as plain integers. Their getters convert
            // the integer to the matching enum, and their setters convert the enum back to an
            // integer.
            var memberDepartRestrictionParameter = new IntValueExchangeParameter("msExchGroupDepartRestriction");
            Parameters.Add(MemberDepartRestrictionName, memberDepartRestrictionParameter);

            var memberJoinRestrictionParameter = new IntValueExchangeParameter("msExchGroupJoinRestriction");
            Parameters.Add(MemberJoinRestrictionName, memberJoinRestrictionParameter);

            // The string given here, "reportToOwner", differs from the property name
            // ReportToManager, so the key and the attribute name cannot be derived from each
            // other.
            ExchangeParameter reportToManagerParameter = new BooleanValueExchangeParameter("reportToOwner");
            Parameters.Add(ReportToManagerName, reportToManagerParameter);

            ExchangeParameter reportToOriginatorParameter = new BooleanValueExchangeParameter("reportToOriginator");
            Parameters.Add(ReportToOriginatorName, reportToOriginatorParameter);

            ExchangeParameter sendOofMessageToOriginatorParameter = new BooleanValueExchangeParameter("oOFReplyToOriginator");
            Parameters.Add(SendOofMessageToOriginatorName, sendOofMessageToOriginatorParameter);

            // The accessors cast this entry to AdmObjectReferenceValueParameter, so
            // AdmExchangeConfigurationObjectReferenceValueParameter must remain that type or
            // derive from it, or every ExpansionServer access throws InvalidCastException.
            ExchangeParameter expansionServerParameter = new AdmExchangeConfigurationObjectReferenceValueParameter("msExchExpansionServerName", ExchangeConfigurationObjectReferenceType.ExpansionServer);
            Parameters.Add(ExpansionServerName, expansionServerParameter);
        }
        #endregion
        #region Properties region

        /// <exception cref="T:System.InvalidOperationException">is invalid operation, see <see cref="T:System.InvalidOperationException"/> for details.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public IAdmObjectReference ExpansionServer
        {
            get
            {
                // Returns the parameter's Value through the IAdmObjectReference interface;
                // ExpansionServerInternal reads the same entry through ValueInternal.
                return ((AdmObjectReferenceValueParameter)Parameters[ExpansionServerName]).Value;
            }
            set
            {
                ((AdmObjectReferenceValueParameter)Parameters[ExpansionServerName]).Value = value;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public bool ExpansionServerModificationEnabled
        {
            get
            {
                return Parameters[ExpansionServerName].ModificationEnabled;
            }
            set
            {
                Parameters[ExpansionServerName].ModificationEnabled = value;
            }
        }

        /// <exception cref="T:System.InvalidOperationException">is invalid operation, see <see cref="T:System.InvalidOperationException"/> for details.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM MemberDepartRestriction
        {
            get
            {
                // A stored -1 is reported as CLOSED. Any other integer is cast to the enum as it
                // stands, with no range check, so a value that matches no member comes back
                // unchanged as a number.
                int valueInt = ((IntValueExchangeParameter)Parameters[MemberDepartRestrictionName]).Value;

                return
                    valueInt == -1
                    ? ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM.ADM_EXCHANGE_MEMBERDEPARTTYPE_CLOSED
                    : (ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM)valueInt;
            }
            // Stores the enum's own underlying integer. No mapping back to -1 is done here.
            set
            {
                ((IntValueExchangeParameter)Parameters[MemberDepartRestrictionName]).Value = (int)value;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public bool MemberDepartRestrictionModificationEnabled
        {
            get
            {
                return Parameters[MemberDepartRestrictionName].ModificationEnabled;
            }
            set
            {
                Parameters[MemberDepartRestrictionName].ModificationEnabled = value;
            }
        }

        /// <exception cref="T:System.InvalidOperationException">is invalid operation, see <see cref="T:System.InvalidOperationException"/> for details.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public ADM_EXCHANGE_MEMBERJOINTYPE_ENUM MemberJoinRestriction
        {
            get
            {
                // Same rule as MemberDepartRestriction: -1 reads as CLOSED, and any other integer
                // is cast as it stands.
                int valueInt = ((IntValueExchangeParameter)Parameters[MemberJoinRestrictionName]).Value;

                return
                    valueInt == -1
                    ? ADM_EXCHANGE_MEMBERJOINTYPE_ENUM.ADM_EXCHANGE_MEMBERJOINTYPE_CLOSED
                    : (ADM_EXCHANGE_MEMBERJOINTYPE_ENUM)valueInt;
            }
            // Stores the enum's underlying integer, mirroring the MemberDepartRestriction setter.
            set
            {
                ((IntValueExchangeParameter)Parameters[MemberJoinRestrictionName]).Value = (int)value;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public bool MemberJoinRestrictionModificationEnabled
        {
            get
            {
                return Parameters[MemberJoinRestrictionName].ModificationEnabled;
            }
            set
            {
                Parameters[MemberJoinRestrictionName].ModificationEnabled = value;
            }
        }

        /// <exception cref="T:System.InvalidOperationException">is invalid operation, see <see cref="T:System.InvalidOperationException"/> for details.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public bool ReportToManager
        {
            get
            {
                // The cast expects the BooleanValueExchangeParameter added in the constructor; the
                // other two boolean settings follow the same pattern.
                return ((BooleanValueExchangeParameter)Parameters[ReportToManagerName]).Value;
            }
            set
            {
                ((BooleanValueExchangeParameter)Parameters[ReportToManagerName]).Value = value;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public bool ReportToManagerModificationEnabled
        {
            get
            {
                return Parameters[ReportToManagerName].ModificationEnabled;
            }
            set
            {
                Parameters[ReportToManagerName].ModificationEnabled = value;
            }
        }

        /// <exception cref="T:System.InvalidOperationException">is invalid operation, see <see cref="T:System.InvalidOperationException"/> for details.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public bool ReportToOriginator
        {
            get
            {
                return ((BooleanValueExchangeParameter)Parameters[ReportToOriginatorName]).Value;
            }
            set
            {
                ((BooleanValueExchangeParameter)Parameters[ReportToOriginatorName]).Value = value;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public bool ReportToOriginatorModificationEnabled
        {
            get
            {
                return Parameters[ReportToOriginatorName].ModificationEnabled;
            }
            set
            {
                Parameters[ReportToOriginatorName].ModificationEnabled = value;
            }
        }

        /// <exception cref="T:System.InvalidOperationException">is invalid operation, see <see cref="T:System.InvalidOperationException"/> for details.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public bool SendOofMessageToOriginator
        {
            get
            {
                return ((BooleanValueExchangeParameter)Parameters[SendOofMessageToOriginatorName]).Value;
            }
            set
            {
                ((BooleanValueExchangeParameter)Parameters[SendOofMessageToOriginatorName]).Value = value;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public bool SendOofMessageToOriginatorModificationEnabled
        {
            get
            {
                return Parameters[SendOofMessageToOriginatorName].ModificationEnabled;
            }
            set
            {
                Parameters[SendOofMessageToOriginatorName].ModificationEnabled = value;
            }
        }

        /// <summary>
        /// Always reports the mail-enabled group kind, whatever version was passed to the
        /// constructor.
        /// </summary>
        public override ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType
        {
            get
            {
                return ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP;
            }
        }
        #endregion

        #region Public methods region
        /// <exception cref="ArgumentNullException">versionsArg is null.</exception>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase")]
        public override void SynchronizeWithExchangeVersions(ADM_EXCHANGE_VERSION[] versionsArg, out bool newModificationsAddedArg, out bool unsupportedModificationsRemovedArg)
        {
            // The array is checked here, before the base call, so a null array throws before any
            // base synchronization takes place.
            if (versionsArg == null)
            {
                throw new ArgumentNullException("versionsArg");
            }

            // The base sets both out values. After this point, this method can only change
            // unsupportedModificationsRemovedArg to true, and it leaves newModificationsAddedArg
            // as the base set it.
            base.SynchronizeWithExchangeVersions(versionsArg, out newModificationsAddedArg, out unsupportedModificationsRemovedArg);

            // The reset happens only when all of these hold: this container's modification is
            // enabled, at least one restriction is marked for modification, and
            // ContainsVersionOrLaterOrUnknown returns false for ADM_EXCHANGE_2010. For example, if
            // the call returns false and only the join restriction is enabled, both parameters are
            // still reset and the flag becomes true. If it returns true, nothing changes.
            if (IsModificationEnabled
            && (MemberDepartRestrictionModificationEnabled
            || MemberJoinRestrictionModificationEnabled)
            && !ContainsVersionOrLaterOrUnknown(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010))
            {
                // Both restrictions are reset together, even when only one of them had
                // modification enabled.
                Parameters[MemberDepartRestrictionName].Reset();
                Parameters[MemberJoinRestrictionName].Reset();
                unsupportedModificationsRemovedArg = true;
            }
        }
        #endregion

        #region Internal overridden methods region

        /// <summary>
        /// The base parameters are resolved first, then the expansion server reference, under
        /// ExchangeParameterNames.ExpansionServer. Warnings from both go to the same list.
        /// </summary>
        internal override void ResolveValueReferences(ResolveValueReferenceContext context, string targetObjectType, List<string> warnings)
        {
            base.ResolveValueReferences(context, targetObjectType, warnings);

            Parameters[ExpansionServerName].ResolveContainedValueReferences(context, ExchangeParameterNames.ExpansionServer, warnings);
        }
        #endregion

        #region Internal properties region
        /// <summary>
        /// Reads and writes the same entry as ExpansionServer, but through ValueInternal, typed as
        /// the concrete AdmObjectReference.
        /// </summary>
        internal AdmObjectReference ExpansionServerInternal
        {
            get
            {
                return ((AdmObjectReferenceValueParameter)Parameters[ExpansionServerName]).ValueInternal;
            }
            set
            {
                ((AdmObjectReferenceValueParameter)Parameters[ExpansionServerName]).ValueInternal = value;
            }
        }
        #endregion
    }
}
