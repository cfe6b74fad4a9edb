/*
 * Groups three Exchange delivery-restriction settings into one parameters container and exposes
 * them through typed properties. The constructor registers each setting in the inherited
 * Parameters collection under a fixed key. Every property looks its parameter up by that key and
 * casts it back to the concrete type it was registered with, so the keys and types here must stay
 * in step. Each setting also has a companion ModificationEnabled flag, kept on the parameter
 * itself. ResolveValueReferences runs the base resolution first and then resolves the references
 * held inside the two sender lists.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;
using Resources = Daldalio.Adaxes.Adsi.Resources;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Only the two sender lists hold object references; the authentication setting is a plain
    /// Boolean. That is why only the lists take part in value-reference resolution and only they
    /// have Internal accessors.
    /// </summary>
    [Serializable]
    internal
    class
    AdmExchangeMessageDeliveryRestrictions :
        AdmExchangeParametersContainer,
        IAdmExchangeMessageDeliveryRestrictions
    {
        #region Constants
        /// <summary>
        /// Keys into Parameters. They must match between the constructor and every accessor, or a
        /// lookup will not reach the parameter that was registered.
        /// </summary>
        private const string AcceptMessagesOnlyFromName      = "AcceptMessagesOnlyFrom";
        private const string RejectMessagesFromName          = "RejectMessagesFrom";
        private const string RequireSenderAuthenticationName = "RequireSenderAuthentication";
        #endregion

        public
        AdmExchangeMessageDeliveryRestrictions()
        {
            // One local is reused for all three registrations; each assignment creates a new
            // parameter object, so the settings share nothing.
            ExchangeParameter parameter;
            parameter = new AdmObjectReferencesValueParameter("authOrig");
            this.Parameters.Add(AcceptMessagesOnlyFromName, parameter);

            parameter = new AdmObjectReferencesValueParameter("unauthOrig");
            this.Parameters.Add(RejectMessagesFromName, parameter);

            // The authentication setting uses a Boolean parameter, so its accessors below cast to
            // BooleanValueExchangeParameter rather than to the reference-list type.
            parameter = new BooleanValueExchangeParameter("msExchRequireAuthToSendTo");
            this.Parameters.Add(RequireSenderAuthenticationName, parameter);
        }

        #region IAdmExchangeMessageDeliveryRestrictions Members

        public
        IAdmObjectReferenceModificationCollection
        AcceptMessagesOnlyFrom
        {
            get
            {
                // The cast relies on the type registered in the constructor; putting a parameter
                // of another type under this key would make it throw InvalidCastException.
                return  ((AdmObjectReferencesValueParameter)(this.Parameters[AcceptMessagesOnlyFromName])).Value;
            }
            set
            {
                ((AdmObjectReferencesValueParameter)(this.Parameters[AcceptMessagesOnlyFromName])).Value = value;
            }
        }

        public
        Boolean
        AcceptMessagesOnlyFromModificationEnabled
        {
            get
            {
                // Reference-list parameters expose their own ModificationsEnabled member, with a
                // plural name. The Boolean setting below uses ModificationEnabled instead.
                return  ((AdmObjectReferencesValueParameter)(this.Parameters[AcceptMessagesOnlyFromName])).ModificationsEnabled;
            }
            set
            {
                ((AdmObjectReferencesValueParameter)(this.Parameters[AcceptMessagesOnlyFromName])).ModificationsEnabled = value;
            }
        }

        public
        IAdmObjectReferenceModificationCollection
        RejectMessagesFrom
        {
            get
            {
                return  ((AdmObjectReferencesValueParameter)(this.Parameters[RejectMessagesFromName])).Value;
            }
            set
            {
                ((AdmObjectReferencesValueParameter)(this.Parameters[RejectMessagesFromName])).Value = value;
            }
        }

        public
        Boolean
        RejectMessagesFromModificationEnabled
        {
            get
            {
                return  ((AdmObjectReferencesValueParameter)(this.Parameters[RejectMessagesFromName])).ModificationsEnabled;
            }
            set
            {
                ((AdmObjectReferencesValueParameter)(this.Parameters[RejectMessagesFromName])).ModificationsEnabled = value;
            }
        }

        public
        Boolean
        RequireSenderAuthentication
        {
            get
            {
                return  ((BooleanValueExchangeParameter)(this.Parameters[RequireSenderAuthenticationName])).Value;
            }
            set
            {
                ((BooleanValueExchangeParameter)(this.Parameters[RequireSenderAuthenticationName])).Value = value;
            }
        }

        public
        Boolean
        RequireSenderAuthenticationModificationEnabled
        {
            get
            {
                // ModificationEnabled is read from the parameter as stored, so no cast is needed.
                return this.Parameters[RequireSenderAuthenticationName].ModificationEnabled;
            }
            set
            {
                this.Parameters[RequireSenderAuthenticationName].ModificationEnabled = value;
            }
        }

        #endregion

        internal override void
        ResolveValueReferences(
            ResolveValueReferenceContext context,
            string targetObjectType,
            List<string> warnings)
        {
            // The base container resolves its own references first. Each sender list is then
            // resolved with a resource display name alongside the shared warnings list.
            base.ResolveValueReferences(context, targetObjectType, warnings);

            this.Parameters[AcceptMessagesOnlyFromName].ResolveContainedValueReferences(context, Resources.ExchangeParameterNames.AcceptMessageFrom, warnings);
            this.Parameters[RejectMessagesFromName].ResolveContainedValueReferences(context, Resources.ExchangeParameterNames.RejectMessageFrom, warnings);
        }

        #region Additional properties for internal usage

        /// <summary>
        /// Returns the concrete AdmObjectReferenceModificationCollection through ValueInternal,
        /// instead of the interface that AcceptMessagesOnlyFrom returns.
        /// </summary>
        internal AdmObjectReferenceModificationCollection
        AcceptMessagesOnlyFromInternal
        {
            get
            {
                return  ((AdmObjectReferencesValueParameter)(this.Parameters[AcceptMessagesOnlyFromName])).ValueInternal;
            }
            set
            {
                ((AdmObjectReferencesValueParameter)(this.Parameters[AcceptMessagesOnlyFromName])).ValueInternal = value;
            }
        }

        internal AdmObjectReferenceModificationCollection
        RejectMessagesFromInternal
        {
            get
            {
                return  ((AdmObjectReferencesValueParameter)(this.Parameters[RejectMessagesFromName])).ValueInternal;
            }
            set
            {
                ((AdmObjectReferencesValueParameter)(this.Parameters[RejectMessagesFromName])).ValueInternal = value;
            }
        }

        #endregion
    }
}
