/*
 * Reads a unified group through a single group query and fills mail-group parameters from the
 * result. The recipient fields come from the query, while the join, depart and reporting settings
 * are always set to fixed closed or false values. Send As is added only when the mode asks for it.
 */
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal class AdmExchangeUnifiedGroupParametersBuilder : AdmExchangeMailParametersBuilder
	{
		public AdmExchangeUnifiedGroupParametersBuilder(GetMailParametersOperation operation, IMailParametersExchangeApiAdapter apiAdapter)
			: base(operation, apiAdapter)
		{
		}

		protected override void BuildMailParametersCore()
		{
			GetUnifiedGroupCommand cmdGetUnifiedGroup = new GetUnifiedGroupCommand();
			ApiAdapter.ExecuteIdentityPSCommand(cmdGetUnifiedGroup, Operation.PureRecipient);
			// The result is cast to UnifiedGroupPropertySet, so the command's result must be of
			// that type.
			BuildFromUnifiedGroupProperties((UnifiedGroupPropertySet)cmdGetUnifiedGroup.ResultPropertySet);

			if (IsModeAllOrSpecified(GetExchangeParameterMode.SendAsOnly))
			{
				BuildSendAsParameter();
			}
		}

		/// <summary>
		/// Unified groups reuse the mail group parameters type, and the cast in
		/// BuildFromUnifiedGroupProperties relies on it.
		/// </summary>
		protected override AdmExchangeMailParameters CreateEmptyMailParameters(ADM_EXCHANGE_VERSION exchangeVersion)
		{
			return new AdmExchangeMailGroupParameters(exchangeVersion);
		}

		private void BuildFromUnifiedGroupProperties(UnifiedGroupPropertySet propertySet)
		{
			BuildFromMailRecipientProperties(propertySet);
			AdmExchangeMailGroupParameters mailParams = (AdmExchangeMailGroupParameters)MailParameters;
			mailParams.MemberDepartRestriction = ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM.ADM_EXCHANGE_MEMBERDEPARTTYPE_CLOSED;
			mailParams.MemberJoinRestriction = ADM_EXCHANGE_MEMBERJOINTYPE_ENUM.ADM_EXCHANGE_MEMBERJOINTYPE_CLOSED;
			mailParams.ReportToManager = false;
			mailParams.ReportToOriginator = false;
			mailParams.SendOofMessageToOriginator = false;
		}
	}
}
