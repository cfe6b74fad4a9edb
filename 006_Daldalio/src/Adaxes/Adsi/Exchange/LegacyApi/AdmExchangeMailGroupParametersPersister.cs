using System.Globalization;

using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
	/// <summary>
	/// Saves modifications of <see cref="AdmExchangeMailGroupParameters"/> instances to directory objects.
	/// </summary>
    internal class AdmExchangeMailGroupParametersPersister : AdmExchangeMailParametersPersister
	{
		// ERROR_DS_UNWILLING_TO_PERFORM
		private const int ErrorDsUnwillingToPerform = 8245;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmExchangeMailGroupParametersPersister"/> class.
		/// </summary>
		/// <param name="operation">An operation that encapsulates the entire process of applying mail parameters
		/// to the instance of <see cref="IAdmExchange2"/> interface.</param>
		/// <param name="objectReferenceResolver">An <see cref="IAdmObjectReferenceResolver"/> instance that
		/// resolves instances of <see cref="AdmObjectReference"/> back to ADsPath form.</param>
		/// <param name="securityDescriptorProvider">An <see cref="ILegacySecurityDescriptorProvider"/> instance that
		/// builds <c>ADM_ACETYPE</c> security descriptors back to native security descriptors.</param>
		/// <param name="proxyAddressUniquenessQueries">An <see cref="IProxyAddressUniquenessQueries"/> instance that
		/// ensures uniqueness of newly created proxy addresses.</param>
		public AdmExchangeMailGroupParametersPersister(SetMailParametersOperation operation,
			IAdmObjectReferenceResolver objectReferenceResolver,
			ILegacySecurityDescriptorProvider securityDescriptorProvider,
			IProxyAddressUniquenessQueries proxyAddressUniquenessQueries) :
			base(operation, objectReferenceResolver, securityDescriptorProvider,
				proxyAddressUniquenessQueries)
		{
		}

		/// <summary>
		/// Applies the modifications made to the object
		/// to the wrapped <see cref="IAdsPropertyList"/> object.
		/// </summary>
		protected override void SaveChangesToPropertyList()
		{
			// Base settings are written first, so a later throw here happens after they were put
			// on the property list.
			base.SaveChangesToPropertyList();

			AdmExchangeMailGroupParameters mailGroupParameters =
				Operation.MailParameters as AdmExchangeMailGroupParameters;

			// Non-group parameters have nothing group-specific to save.
			if (mailGroupParameters == null)
			{
				return;
			}

			// reportToOwner
			if (mailGroupParameters.ReportToManagerModificationEnabled)
			{
				// Turning on reports to the manager requires managedBy to be set on the target;
				// otherwise the save fails with ERROR_DS_UNWILLING_TO_PERFORM. Turning it off is
				// never blocked.
				if (mailGroupParameters.ReportToManager &&
					string.IsNullOrEmpty(Operation.TargetObject.GetAttributeValue<string>(
					"managedBy", null)))
					throw new DirectoryComException(AdsiStrings.ErrorEnableSendReportManagerNotManager,
						ComHresult.FromWin32(ErrorDsUnwillingToPerform));

				PutPropertyValue("reportToOwner",
					mailGroupParameters.ReportToManager);
			}

			// reportToOriginator
			if (mailGroupParameters.ReportToOriginatorModificationEnabled)
			{
				PutPropertyValue("reportToOriginator",
					mailGroupParameters.ReportToOriginator);
			}

			// oOFReplyToOriginator
			if (mailGroupParameters.SendOofMessageToOriginatorModificationEnabled)
			{
				PutPropertyValue("oOFReplyToOriginator",
					mailGroupParameters.SendOofMessageToOriginator);
			}

			// msExchExpansionServerName [->legacyExchangeDN]
			if (mailGroupParameters.ExpansionServerModificationEnabled)
			{
				// A null reference means the user cleared the expansion server, so the attribute
				// is removed.
				AdmObjectReference serverReference = mailGroupParameters.ExpansionServerInternal;

				if (serverReference == null)
				{
					PutPropertyValue("msExchExpansionServerName", null);
				}
				else
				{
					ExchangeServer serverObject;
					// The reference must resolve to a server in the organization, or the save
					// fails with ERROR_DS_UNWILLING_TO_PERFORM.
					if (!Operation.ExchangeOrganization.TryGetObject(
						serverReference, out serverObject))
					{
						string reason = string.Format(CultureInfo.CurrentCulture,
							AdsiStrings.ErrorNotExchangeServerTemplate, serverReference);

						throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture,
								AdsiStrings.ErrorModifyExchangeParameterTemplate,
								ExchangeParameterNames.ExpansionServer,
								reason),
							ComHresult.FromWin32(ErrorDsUnwillingToPerform));
					}

					// The attribute stores the server's legacyExchangeDN, not the reference
					// itself.
					PutPropertyValue("msExchExpansionServerName",
						serverObject.LegacyExchangeDN);
				}
			}

			// Unsupported parameters
			if (mailGroupParameters.MemberDepartRestrictionModificationEnabled)
			{
				// Any change to either membership restriction is rejected, because these settings
				// need a newer mail server version; the exception comes after earlier puts have
				// been applied.
				throw new System.NotSupportedException(string.Format(CultureInfo.CurrentCulture,
					AdsiStrings.ErrorModifyParameterVersionTemplate,
					ExchangeParameterNames.MemberDepartRestriction,
					Exchange2010MinVersion));
			}

			if (mailGroupParameters.MemberJoinRestrictionModificationEnabled)
			{
				throw new System.NotSupportedException(string.Format(CultureInfo.CurrentCulture,
					AdsiStrings.ErrorModifyParameterVersionTemplate,
					ExchangeParameterNames.MemberJoinRestriction,
					Exchange2010MinVersion));
			}
		}
	}
}
