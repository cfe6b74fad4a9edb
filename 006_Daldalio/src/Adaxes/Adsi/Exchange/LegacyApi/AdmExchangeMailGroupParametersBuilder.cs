using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
	/// <summary>
	/// Builds <see cref="AdmExchangeMailGroupParameters"/> instances from directory objects.
	/// </summary>
	internal class AdmExchangeMailGroupParametersBuilder : AdmExchangeMailParametersBuilder
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmExchangeMailGroupParametersBuilder"/> class.
		/// </summary>
		/// <param name="operation">An operation that encapsulates the entire process of getting mail parameters
		/// from the instance of <see cref="IAdmExchange2"/> interface.</param>
		/// <param name="objectReferenceProvider">An <see cref="IAdmObjectReferenceConverter"/> instance that
		/// will be used to build all the mail properties.</param>
		/// <param name="securityDescriptorProvider">An <see cref="ISecurityDescriptorProvider"/> instance that
		/// will be used to build all the mail properties.</param>
		public AdmExchangeMailGroupParametersBuilder(GetMailParametersOperation operation,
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
			// Base settings are built first; MailParameters must already be group parameters for
			// the cast to succeed.
			base.BuildMailParameters();
			AdmExchangeMailGroupParameters mailGroupParameters =
				(AdmExchangeMailGroupParameters) MailParameters;

			// reportToOwner
			mailGroupParameters.ReportToManager =
				TargetObjectAsPropertyList.GetAttributeValue<bool>("reportToOwner", false);

			// reportToOriginator
			mailGroupParameters.ReportToOriginator =
				TargetObjectAsPropertyList.GetAttributeValue<bool>("reportToOriginator", false);

			// oOFReplyToOriginator
			mailGroupParameters.SendOofMessageToOriginator =
				TargetObjectAsPropertyList.GetAttributeValue<bool>("oOFReplyToOriginator", false);

			// msExchExpansionServerName
			string serverName =
				TargetObjectAsPropertyList.GetAttributeValue<string>("msExchExpansionServerName", null);

			// An empty or missing server name leaves ExpansionServerInternal unset, which the
			// persister treats as clearing the server.
			if (!string.IsNullOrEmpty(serverName))
			{
				// Only the raw stored value is kept as an unknown id; the reference is not
				// resolved to a server object while building.
				AdmExchangeConfigurationObjectReference serverReference =
					new AdmExchangeConfigurationObjectReference(
						ExchangeConfigurationObjectReferenceType.ExchangeServer);
				((AdmObjectReference) serverReference).UnknownObjectId = serverName;

				mailGroupParameters.ExpansionServerInternal = serverReference;
			}
		}

		/// <summary>
		/// Adds properties that should be fetched from the
		/// <see cref="AdmExchangeMailParametersBuilder.TargetObjectAsPropertyList"/>
		/// for the builder to be able to build a valid instance of <see cref="AdmExchangeMailGroupParameters"/>.
		/// </summary>
		/// <param name="container">Container of property names.</param>
		protected override void AddPropertiesToFetch(List<string> container)
		{
			// Every attribute read during building must be fetched here, or the reads silently
			// return their defaults.
			base.AddPropertiesToFetch(container);
			container.Add("reportToOriginator");
			container.Add("reportToOwner");
			container.Add("oOFReplyToOriginator");
			container.Add("msExchExpansionServerName");
			// The depart and join restriction attributes are fetched even though this builder does
			// not read them.
			container.Add("msExchGroupDepartRestriction");
			container.Add("msExchGroupJoinRestriction");
		}
	}
}
