/*
 * Holds four Exchange message-moderation settings in one parameters container: senders who bypass
 * moderation, whether moderation is on, the moderators, and the notification type. The constructor
 * registers each setting under a fixed key with a concrete parameter type, and each property
 * fetches the parameter by key and casts it back to that type. Each setting also carries a
 * ModificationEnabled flag on its parameter. The notification type is stored as an integer and
 * converted to and from its enum in the accessor, with -1 treated as ALWAYS when read.
 * ResolveValueReferences adds resolution of the two reference lists after the base pass.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Resources = Daldalio.Adaxes.Adsi.Resources;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [Serializable]
    internal
    class
    AdmExchangeMessageModeration :
        AdmExchangeParametersContainer,
        IAdmExchangeMessageModeration
    {
        #region Constants
        /// <summary>
        /// Keys into Parameters, shared by the constructor and the accessors; renaming one without
        /// the other breaks the lookup.
        /// </summary>
        private const string BypassModerationFromName           = "BypassModerationFrom";
        private const string ModerationEnabledName              = "ModerationEnabled";
        private const string ModeratedByName                    = "ModeratedBy";
        private const string SendModerationNotificationTypeName = "SendModerationNotificationType";
        #endregion

        public
        AdmExchangeMessageModeration()
        {
            ExchangeParameter parameter;
            // Two of the four settings are object-reference lists. They are the only ones resolved
            // in ResolveValueReferences and the only ones with Internal accessors.
            parameter = new AdmObjectReferencesValueParameter("msExchBypassModerationLink");
            this.Parameters.Add(BypassModerationFromName, parameter);

            parameter = new BooleanValueExchangeParameter("msExchEnableModeration");
            this.Parameters.Add(ModerationEnabledName, parameter);

            parameter = new AdmObjectReferencesValueParameter("msExchModeratedByLink");
            this.Parameters.Add(ModeratedByName, parameter);

            // The notification type is kept as a plain integer parameter; the enum conversion
            // happens only in the SendModerationNotificationType accessor.
            parameter = new IntValueExchangeParameter("msExchModerationFlags");
            this.Parameters.Add(SendModerationNotificationTypeName, parameter);
        }

        #region IAdmExchangeMessageModeration Members

        public
        IAdmObjectReferenceModificationCollection
        BypassModerationFrom
        {
            get
            {
                return  ((AdmObjectReferencesValueParameter)(this.Parameters[BypassModerationFromName])).Value;
            }
            set
            {
                ((AdmObjectReferencesValueParameter)(this.Parameters[BypassModerationFromName])).Value = value;
            }
        }

        public
        Boolean
        BypassModerationFromModificationEnabled
        {
            get
            {
                // Reference lists use their own ModificationsEnabled member. The Boolean and
                // integer settings use ModificationEnabled on the stored parameter, without a
                // cast.
                return  ((AdmObjectReferencesValueParameter)(this.Parameters[BypassModerationFromName])).ModificationsEnabled;
            }
            set
            {
                ((AdmObjectReferencesValueParameter)(this.Parameters[BypassModerationFromName])).ModificationsEnabled = value;
            }
        }

        public
        Boolean
        ModerationEnabled
        {
            get
            {
                // Casts to BooleanValueExchangeParameter, the type registered in the constructor;
                // a different type under this key would throw InvalidCastException.
                return  ((BooleanValueExchangeParameter)(this.Parameters[ModerationEnabledName])).Value;
            }
            set
            {
                ((BooleanValueExchangeParameter)(this.Parameters[ModerationEnabledName])).Value = value;
            }
        }

        public
        Boolean
        ModerationEnabledModificationEnabled
        {
            get
            {
                return this.Parameters[ModerationEnabledName].ModificationEnabled;
            }
            set
            {
                this.Parameters[ModerationEnabledName].ModificationEnabled = value;
            }
        }

        public
        IAdmObjectReferenceModificationCollection
        ModeratedBy
        {
            get
            {
                return  ((AdmObjectReferencesValueParameter)(this.Parameters[ModeratedByName])).Value;
            }
            set
            {
                ((AdmObjectReferencesValueParameter)(this.Parameters[ModeratedByName])).Value = value;
            }
        }

        public
        Boolean
        ModeratedByModificationEnabled
        {
            get
            {
                return  ((AdmObjectReferencesValueParameter)(this.Parameters[ModeratedByName])).ModificationsEnabled;
            }
            set
            {
                ((AdmObjectReferencesValueParameter)(this.Parameters[ModeratedByName])).ModificationsEnabled = value;
            }
        }

        public
        ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM
        SendModerationNotificationType
        {
            get
            {
                // A stored -1 is reported as ALWAYS. Any other integer is cast directly, so a
                // stored value n becomes the enum member whose underlying value is n.
                Int32 valueInt32 = ((IntValueExchangeParameter)(this.Parameters[SendModerationNotificationTypeName])).Value;
                if  ( valueInt32 == -1 )
                {
                    return  ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ALWAYS;
                }
                else
                {
                    return  (ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM)valueInt32;
                }
            }
            // Writes the enum's underlying integer with no mapping back to -1. A -1 that was read
            // as ALWAYS is therefore stored as ALWAYS's own value when it is set again.
            set
            {
                ((IntValueExchangeParameter)(this.Parameters[SendModerationNotificationTypeName])).Value = (Int32)value;
            }
        }

        public
        Boolean
        SendModerationNotificationTypeModificationEnabled
        {
            get
            {
                return this.Parameters[SendModerationNotificationTypeName].ModificationEnabled;
            }
            set
            {
                this.Parameters[SendModerationNotificationTypeName].ModificationEnabled = value;
            }
        }

        #endregion

        internal override void
        ResolveValueReferences(
            ResolveValueReferenceContext context,
            string targetObjectType,
            List<string> warnings)
        {
            // Base references resolve first; then the bypass list and the moderator list are each
            // resolved with a resource display name. The Boolean and integer settings hold no
            // references and are skipped.
            base.ResolveValueReferences(context, targetObjectType, warnings);

            this.Parameters[BypassModerationFromName].ResolveContainedValueReferences(context, Resources.ExchangeParameterNames.SendersWhoDontRequireMessageApproval, warnings);
            this.Parameters[ModeratedByName].ResolveContainedValueReferences(context, Resources.ExchangeParameterNames.GroupModerators, warnings);
        }

        #region Additional properties for internal usage

        /// <summary>
        /// Internal accessors return the concrete AdmObjectReferenceModificationCollection through
        /// ValueInternal; the public properties return the interface.
        /// </summary>
        internal AdmObjectReferenceModificationCollection
        BypassModerationFromInternal
        {
            get
            {
                return  ((AdmObjectReferencesValueParameter)(this.Parameters[BypassModerationFromName])).ValueInternal;
            }
            set
            {
                ((AdmObjectReferencesValueParameter)(this.Parameters[BypassModerationFromName])).ValueInternal = value;
            }
        }

        internal AdmObjectReferenceModificationCollection
        ModeratedByInternal
        {
            get
            {
                return  ((AdmObjectReferencesValueParameter)(this.Parameters[ModeratedByName])).ValueInternal;
            }
            set
            {
                ((AdmObjectReferencesValueParameter)(this.Parameters[ModeratedByName])).ValueInternal = value;
            }
        }

        #endregion
    }
}
