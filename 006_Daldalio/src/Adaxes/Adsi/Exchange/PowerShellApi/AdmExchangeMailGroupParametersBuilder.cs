/*
 * Reads distribution group settings from Exchange into a group-specific parameters object.
 * BuildMailParametersCore runs a get-distribution-group command for the pure recipient and casts
 * the result to a MailEnabledGroupPropertySet. It fills the shared recipient fields through the
 * base builder and then the group fields. Send-As is read afterwards when the mode is All or
 * SendAsOnly. The expansion server name becomes a configuration object reference, which points at
 * the real configuration object when the organization can find it.
 */
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

internal class AdmExchangeMailGroupParametersBuilder : AdmExchangeMailParametersBuilder
{
    public AdmExchangeMailGroupParametersBuilder(GetMailParametersOperation operation,
        IMailParametersExchangeApiAdapter apiAdapter)
        : base(operation, apiAdapter)
    {
    }

    protected override void BuildMailParametersCore()
    {
        GetDistributionGroupCommand getDistributionGroupCommand = new GetDistributionGroupCommand();
        // The command's ResultPropertySet is populated by this call and cast on the next line.
        ApiAdapter.ExecuteIdentityPSCommand(getDistributionGroupCommand, Operation.PureRecipient);

        BuildFromMailEnabledGroupProperties(
            (MailEnabledGroupPropertySet) getDistributionGroupCommand.ResultPropertySet);

        if (IsModeAllOrSpecified(GetExchangeParameterMode.SendAsOnly))
        {
            BuildSendAsParameter();
        }
    }

    protected override AdmExchangeMailParameters CreateEmptyMailParameters(ADM_EXCHANGE_VERSION exchangeVersion)
    {
        return new AdmExchangeMailGroupParameters(exchangeVersion);
    }

    private void BuildFromMailEnabledGroupProperties(
        MailEnabledGroupPropertySet mailEnabledGroupPropertySet)
    {
        BuildFromMailRecipientProperties(mailEnabledGroupPropertySet);

        // This cast relies on CreateEmptyMailParameters in this class producing an
        // AdmExchangeMailGroupParameters.
        AdmExchangeMailGroupParameters mailGroupParameters =
            (AdmExchangeMailGroupParameters) MailParameters;

        // An empty server name gives a null reference, so the group then has no expansion server.
        // Otherwise the configuration reference is cast to the AdmObjectReference type that the
        // property holds.
        mailGroupParameters.ExpansionServerInternal =
            (Adaxes.Adsi.AdmObjectReference) ConvertToObjectReference(
                mailEnabledGroupPropertySet.ExpansionServer,
                ExchangeConfigurationObjectReferenceType.ExpansionServer);
        // The restriction and reporting values are copied as read, with no conversion or version
        // check. The version checks happen only when these values are saved.
        mailGroupParameters.MemberDepartRestriction = mailEnabledGroupPropertySet.MemberDepartRestriction;
        mailGroupParameters.MemberJoinRestriction = mailEnabledGroupPropertySet.MemberJoinRestriction;
        mailGroupParameters.ReportToManager = mailEnabledGroupPropertySet.ReportToManager;
        mailGroupParameters.ReportToOriginator = mailEnabledGroupPropertySet.ReportToOriginator;
        mailGroupParameters.SendOofMessageToOriginator = mailEnabledGroupPropertySet.SendOofMessageToOriginator;
    }
}
