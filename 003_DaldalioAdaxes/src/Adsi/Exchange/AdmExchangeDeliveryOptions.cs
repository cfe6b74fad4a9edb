using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Represents Exchange delivery options.
    /// </summary>
    [Serializable]
    internal class AdmExchangeDeliveryOptions : AdmExchangeParametersContainer, IAdmExchangeDeliveryOptions
    {
        #region Defaults

        /// <summary>
        /// These keys index the Parameters dictionary; the directory attribute names are passed
        /// separately to each parameter's constructor.
        /// </summary>
        private const string DeliverToMailboxAndForwardName = "DeliverToMailboxAndForward";
        private const string ForwardingAddressName = "ForwardingAddress";
		private const string RecipientLimitsName = "RecipientLimits";

        #endregion

		#region Constructor

		/// <summary>
		/// Constructs AdmExchangeDeliveryOptions instance.
		/// </summary>
		public AdmExchangeDeliveryOptions()
		{
			ExchangeParameter deliverAndRedirectParam = new BooleanValueExchangeParameter("deliverAndRedirect");
			Parameters.Add(DeliverToMailboxAndForwardName, deliverAndRedirectParam);

			ExchangeParameter altRecipientParam = new AdmObjectReferenceValueParameter("altRecipient");
			Parameters.Add(ForwardingAddressName, altRecipientParam);

			ExchangeParameter msExchRecipLimitParam = new IntValueExchangeParameter("msExchRecipLimit");
			Parameters.Add(RecipientLimitsName, msExchRecipLimitParam);
		}

		#endregion

        #region IAdmExchangeDeliveryOptions Members

        /// <summary>
		/// Gets or sets a value that specifies whether a copy of a message
		/// must be delivered to both the forwarding address and to the mailbox.
		/// </summary>
		public bool DeliverToMailboxAndForward
		{
			get
			{
				return ((BooleanValueExchangeParameter) Parameters[DeliverToMailboxAndForwardName]).Value;
			}
			set
			{
				((BooleanValueExchangeParameter) Parameters[DeliverToMailboxAndForwardName]).Value = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that determines whether the 
		/// <see cref="DeliverToMailboxAndForward"/> property can be edited.
		/// </summary>
		public bool DeliverToMailboxAndForwardModificationEnabled
		{
			get
			{
				return Parameters[DeliverToMailboxAndForwardName].ModificationEnabled;
			}
			set
			{
				Parameters[DeliverToMailboxAndForwardName].ModificationEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets a reference to the forwarding address.
		/// </summary>
		public IAdmObjectReference ForwardingAddress
		{
			get
			{
				return ((AdmObjectReferenceValueParameter) Parameters[ForwardingAddressName]).Value;
			}
			set
			{
				((AdmObjectReferenceValueParameter) Parameters[ForwardingAddressName]).Value = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that determines whether the 
		/// <see cref="ForwardingAddress"/> property can be edited.
		/// </summary>
		public bool ForwardingAddressModificationEnabled
		{
			get
			{
				return Parameters[ForwardingAddressName].ModificationEnabled;
			}
			set
			{
				Parameters[ForwardingAddressName].ModificationEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates the maximum number of recipients
		/// to whom the mailbox can send a message.
		/// </summary>
		public int RecipientLimits
		{
			get
			{
				return ((IntValueExchangeParameter) Parameters[RecipientLimitsName]).Value;
			}
			set
			{
				((IntValueExchangeParameter) Parameters[RecipientLimitsName]).Value = value;
			}
		}

        /// <summary>
		/// Gets or sets a value that determines whether the <see cref="RecipientLimits"/>
		/// property can be edited.
		/// </summary>
		public bool RecipientLimitsModificationEnabled
		{
			get
			{
				return Parameters[RecipientLimitsName].ModificationEnabled;
			}
			set
			{
				Parameters[RecipientLimitsName].ModificationEnabled = value;
			}
		}

        #endregion

        #region Overrides

        internal override void ResolveValueReferences(ResolveValueReferenceContext context,
            string targetObjectType,
            List<string> warnings)
        {
            base.ResolveValueReferences(context, targetObjectType, warnings);

            // The forwarding reference resolves under the ForwardTo name, which is not its
            // dictionary key, so warnings use that name.
            Parameters[ForwardingAddressName].ResolveContainedValueReferences(context,
                ExchangeParameterNames.ForwardTo,
                warnings);
        }

        #endregion

		#region Internal Members

		internal AdmObjectReference ForwardingAddressInternal
		{
			get
			{
				return ((AdmObjectReferenceValueParameter) Parameters[ForwardingAddressName]).ValueInternal;
			}
			set
			{
				((AdmObjectReferenceValueParameter) Parameters[ForwardingAddressName]).ValueInternal = value;
			}
		}

		/// <summary>
		/// The nullable value lets callers tell "not set" apart from a limit of 0, which the
		/// int-typed RecipientLimits property cannot show.
		/// </summary>
		public int? RecipientLimitsInternal
		{
			get
			{
				return ((IntValueExchangeParameter) Parameters[RecipientLimitsName]).ValueInternal;
			}
			set
			{
				((IntValueExchangeParameter) Parameters[RecipientLimitsName]).ValueInternal = value;
			}
		}

        /// <summary>
        /// The out flag reports whether an edit was dropped because the target versions cannot
        /// apply it, so the caller can tell the user.
        /// </summary>
        internal void SynchronizeWithExchangeVersions(ADM_EXCHANGE_VERSION[] versionsArg,
            out bool unsupportedModificationsRemovedArg)
        {
            unsupportedModificationsRemovedArg = false;

            // The recipient limit is reset only when every target version is the online service
            // and the limit is marked as modifiable; a mixed set of versions keeps it.
            if (RecipientLimitsModificationEnabled
                && AdmExchangeMailParameters.ContainsVersionOnly(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE))
            {
                Parameters[RecipientLimitsName].Reset();
                unsupportedModificationsRemovedArg = true;
            }
        }

        #endregion
    }
}
