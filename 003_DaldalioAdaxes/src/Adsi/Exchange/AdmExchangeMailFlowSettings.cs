/*
 * Groups four sub-containers of mail flow settings: delivery options, message delivery
 * restrictions, message moderation and message size restrictions. Each is stored under a fixed key
 * in the inherited ParameterContainers collection. Each public property returns a container
 * through its interface, by way of an internal property that casts the stored entry back to its
 * concrete type. The override of IsModificationEnabledDefaultValue returns true, so the base
 * container's default for its modification flag is true here.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Class represents Exchange mail flow settings parameters.
    /// </summary>
    [Serializable]
    internal class AdmExchangeMailFlowSettings : AdmExchangeParametersContainer, IAdmExchangeMailFlowSettings
    {
        #region Static region
        /// <summary>
        /// Keys shared by the constructor's Add calls and the internal getters; both sides must use
        /// the same constant for a lookup to find its container.
        /// </summary>
        private const string DeliveryOptionsName = "DeliveryOptions";
        private const string MessageDeliveryRestrictionsName = "MessageDeliveryRestrictions";
        private const string MessageModerationName = "MessageModeration";
        private const string MessageSizeRestrictionsName = "MessageSizeRestrictions";
        #endregion

        #region Constructors/destructors region
        /// <summary>
        /// All four containers are created once here. Each property below returns one of these same
        /// instances rather than building a new one, so changes made through a returned object
        /// remain inside this settings container.
        /// </summary>
        public AdmExchangeMailFlowSettings()
        {
            var deliveryOptions = new AdmExchangeDeliveryOptions();
            ParameterContainers.Add(DeliveryOptionsName, deliveryOptions);

            var admExchangeMessageDeliveryRestrictions = new AdmExchangeMessageDeliveryRestrictions();
            ParameterContainers.Add(MessageDeliveryRestrictionsName, admExchangeMessageDeliveryRestrictions);

            var admExchangeMessageModeration = new AdmExchangeMessageModeration();
            ParameterContainers.Add(MessageModerationName, admExchangeMessageModeration);

            var messageSizeRestrictions = new AdmExchangeMessageSizeRestrictions();
            ParameterContainers.Add(MessageSizeRestrictionsName, messageSizeRestrictions);
        }
        #endregion

        #region Properties region
        /// <summary>
        /// Returns the object held in ParameterContainers, seen through its interface, not a copy.
        /// </summary>
        public IAdmExchangeDeliveryOptions DeliveryOptions
        {
            get
            {
                return DeliveryOptionsInternal;
            }
        }

        public IAdmExchangeMessageDeliveryRestrictions MessageDeliveryRestrictions
        {
            get
            {
                return MessageDeliveryRestrictionsInternal;
            }
        }

        public IAdmExchangeMessageModeration MessageModeration
        {
            get
            {
                return MessageModerationInternal;
            }
        }

        public IAdmExchangeMessageSizeRestrictions MessageSizeRestrictions
        {
            get
            {
                return MessageSizeRestrictionsInternal;
            }
        }
        #endregion

        #region Protected properties region
        /// <summary>
        /// Supplies true to the base container as the default for its modification flag.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        protected override bool IsModificationEnabledDefaultValue
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Internal properties region
        /// <summary>
        /// The cast expects the AdmExchangeDeliveryOptions added in the constructor; another type
        /// under this key would throw InvalidCastException.
        /// </summary>
        internal AdmExchangeDeliveryOptions DeliveryOptionsInternal
        {
            get
            {
                return (AdmExchangeDeliveryOptions)ParameterContainers[DeliveryOptionsName];
            }
        }

        /// <summary>
        /// Same lookup-and-cast pattern, for the delivery restrictions container.
        /// </summary>
        internal AdmExchangeMessageDeliveryRestrictions MessageDeliveryRestrictionsInternal
        {
            get
            {
                return (AdmExchangeMessageDeliveryRestrictions)ParameterContainers[MessageDeliveryRestrictionsName];
            }
        }

        /// <summary>
        /// Same lookup-and-cast pattern, for the moderation container.
        /// </summary>
        internal AdmExchangeMessageModeration MessageModerationInternal
        {
            get
            {
                return (AdmExchangeMessageModeration)ParameterContainers[MessageModerationName];
            }
        }

        /// <summary>
        /// Same lookup-and-cast pattern, for the size restrictions container.
        /// </summary>
        internal AdmExchangeMessageSizeRestrictions MessageSizeRestrictionsInternal
        {
            get
            {
                return (AdmExchangeMessageSizeRestrictions)ParameterContainers[MessageSizeRestrictionsName];
            }
        }
        #endregion
    }
}
