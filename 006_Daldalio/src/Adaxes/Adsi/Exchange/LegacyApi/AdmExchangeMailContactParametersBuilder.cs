using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
	/// <summary>
	/// Builds <see cref="AdmExchangeMailContactParameters"/> instances from directory objects.
	/// </summary>
	internal class AdmExchangeMailContactParametersBuilder : AdmExchangeMailParametersBuilder
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmExchangeMailContactParametersBuilder"/> class.
		/// </summary>
		/// <param name="operation">An operation that encapsulates the entire process of getting mail parameters
		/// from the instance of <see cref="IAdmExchange2"/> interface.</param>
		/// <param name="objectReferenceProvider">An <see cref="IAdmObjectReferenceConverter"/> instance that
		/// will be used to build all the mail properties.</param>
		/// <param name="securityDescriptorProvider">An <see cref="ISecurityDescriptorProvider"/> instance that
		/// will be used to build all the mail properties.</param>
		public AdmExchangeMailContactParametersBuilder(GetMailParametersOperation operation,
			IAdmObjectReferenceConverter objectReferenceProvider,
			ISecurityDescriptorProvider securityDescriptorProvider) :
			base(operation, objectReferenceProvider, securityDescriptorProvider)
		{
		}

		/// <summary>
		/// Builds the <see cref="AdmExchangeMailParameters.MailParameters"/> property.
		/// </summary>
		public override void BuildMailParameters()
		{
			// The base class fills the shared mail settings first and creates MailParameters; the
			// cast below assumes it was created as contact parameters.
			base.BuildMailParameters();
			AdmExchangeMailContactParameters mailContactParameters =
				(AdmExchangeMailContactParameters) MailParameters;

			// targetAddress
			string targetAddress = TargetObjectAsPropertyList.GetAttributeValue<string>(
				"targetAddress", null);

			// An absent or empty targetAddress leaves the external address unset rather than
			// parsing an empty value.
			if (!string.IsNullOrEmpty(targetAddress))
			{
				mailContactParameters.ExternalEmailAddressInternal =
					AdmExchangeProxyAddress.Parse(targetAddress);
			}

			// mAPIRecipient
			bool? mapiRecipient = TargetObjectAsPropertyList.GetAttributeValue<bool?>(
				"mAPIRecipient", null);

			// mAPIRecipient is tri-state: a missing attribute means default settings, true means
			// always and false means never.
			if (mapiRecipient == null)
			{
				mailContactParameters.UseMapiRichTextFormat =
					ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_USEDEFAULTSETTINGS;
			}
			else if (mapiRecipient.Value)
			{
				mailContactParameters.UseMapiRichTextFormat =
					ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ALWAYS;
			}
			else
			{
				mailContactParameters.UseMapiRichTextFormat =
					ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_NEVER;
			}
		}

		/// <summary>
		/// Adds properties that should be fetched from the
		/// <see cref="AdmExchangeMailParametersBuilder.TargetObjectAsPropertyList"/>
		/// for the builder to be able to build a valid instance of <see cref="AdmExchangeMailContactParameters"/>.
		/// </summary>
		/// <param name="container">Container of property names.</param>
		protected override void AddPropertiesToFetch(List<string> container)
		{
			// Both attributes read in BuildMailParameters must be listed here, or
			// GetAttributeValue falls back to its defaults.
			base.AddPropertiesToFetch(container);
			container.Add("targetAddress");
			container.Add("mAPIRecipient");
		}
	}
}
