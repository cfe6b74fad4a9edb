/*
 * Models the OWA mailbox feature. Besides the enable state bound to the base attribute, it holds
 * one parameter under the Policy key: a reference to an OWA mailbox policy configuration object.
 * Policy exposes that reference through the interface type and PolicyInternal through the internal
 * type, and both read and write the same Parameters entry. ResolveValueReferences extends the base
 * pass to this policy parameter.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Represents an Exchange mailbox OWA feature.
    /// </summary>
    [Serializable]
    internal class AdmExchangeMailboxOwaFeature
        : AdmExchangeMailboxFeature,
          IAdmExchangeMailboxOwaFeature
    {
        private const string PolicyName = "Policy";

        public AdmExchangeMailboxOwaFeature()
            : base("adm-MsExchOwaEnabled")
        {
            // The entry is created as the configuration object reference subtype, but the
            // accessors cast it to its base reference parameter type.
            Parameters.Add(PolicyName, 
                new AdmExchangeConfigurationObjectReferenceValueParameter(
                    "msExchOWAPolicy",
                    ExchangeConfigurationObjectReferenceType.OwaMailboxPolicy));
        }

        public IAdmObjectReference Policy
        {
            get { return ((AdmObjectReferenceValueParameter)Parameters[PolicyName]).Value; }
            set { ((AdmObjectReferenceValueParameter)Parameters[PolicyName]).Value = value; }
        }

        public bool PolicyModificationEnabled
        {
            // The flag is kept on the same entry as the policy reference.
            get { return Parameters[PolicyName].ModificationEnabled; }
            set { Parameters[PolicyName].ModificationEnabled = value; }
        }

        public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
        {
            get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA; }
        }

        #region AdmExchange2010SP2 implementation
        internal override void ResolveValueReferences(
            ResolveValueReferenceContext context,
            string targetObjectType,
            List<string> warnings)
        {
            base.ResolveValueReferences(context, targetObjectType, warnings);
            // The policy entry is resolved after the base parameters, under its resource name,
            // adding to the same warnings list.
            Parameters[PolicyName].ResolveContainedValueReferences(
                context,
                Resources.ExchangeParameterNames.OwaMailboxPolicy,
                warnings);
        }

        /// <summary>
        /// This accessor works on the same Parameters entry as Policy, so the two are not separate
        /// settings.
        /// </summary>
        internal AdmObjectReference PolicyInternal
        {
            get { return ((AdmObjectReferenceValueParameter)Parameters[PolicyName]).ValueInternal; }
            set { ((AdmObjectReferenceValueParameter)Parameters[PolicyName]).ValueInternal = value; }
        }
        #endregion
    }
}
