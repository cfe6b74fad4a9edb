/*
 * Saves the mail-contact settings on top of the shared mail settings that the base persister
 * writes. After the base step, and only when the operation carries contact parameters, it maps the
 * rich-text-format choice onto the Boolean attribute mAPIRecipient and writes the external address
 * to targetAddress. Each setting is written only when its modification flag is set.
 */
using System;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Adsi = Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
    /// <summary>
    /// Provide methods for saving Exchange mail contact specific settings.
    /// </summary>
    internal class AdmExchangeMailContactParametersPersister : AdmExchangeMailParametersPersister
    {
        public AdmExchangeMailContactParametersPersister(
            SetMailParametersOperation operation,
            Adsi.IAdmObjectReferenceResolver objectReferenceResolver, 
            ILegacySecurityDescriptorProvider securityDescriptorProvider, 
            IProxyAddressUniquenessQueries proxyAddressUniquenessQueries
        ) : base(operation, objectReferenceResolver, securityDescriptorProvider, proxyAddressUniquenessQueries)
        {
        }

        protected override void SaveChangesToPropertyList()
        {
            // The base call runs first, so the shared mail settings are queued before the
            // contact-specific ones are added.
            base.SaveChangesToPropertyList();

            AdmExchangeMailContactParameters mailParameters = Operation.MailParameters as AdmExchangeMailContactParameters;
            // Parameters of any other type stop here, so only the base settings are written.
            if (mailParameters == null)
            {
                return;
            }

            // When the flag is off, mAPIRecipient is not written at all and keeps its current
            // value. An enum value outside the three cases is skipped in the same way.
            if (mailParameters.UseMapiRichTextFormatModificationEnabled)
            {
                switch (mailParameters.UseMapiRichTextFormat)
                {
                    case ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_NEVER:
                        this.PutPropertyValue("mAPIRecipient", false);
                        break;

                    case ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ALWAYS:
                        this.PutPropertyValue("mAPIRecipient", true);
                        break;

                    case ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_USEDEFAULTSETTINGS:
                        // target attr has syntax Boolean[2^0], so no-value means "no console value" 
                        // (target attr is not Tri-state Boolean[2^1])
                        PutPropertyValue("mAPIRecipient", null);
                        break;
                }
            }

            // If the flag is set but the address is null, targetAddress is left unchanged.
            // Otherwise the address is stored in its string form from ToString.
            if (mailParameters.ExternalEmailAddressModificationEnabled
                && mailParameters.ExternalEmailAddressInternal != null
            )
            {
                PutPropertyValue("targetAddress", mailParameters.ExternalEmailAddressInternal.ToString());
            }
        }
    }
}
