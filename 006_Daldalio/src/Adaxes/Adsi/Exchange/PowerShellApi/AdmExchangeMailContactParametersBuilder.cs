/*
 * Reads the Exchange mail parameters of a mail user or mail contact into a contact-specific
 * parameters object. The builder picks the mail-user Get command when the pure recipient is an
 * IADsUser and the mail-contact Get command otherwise. It runs that command through the API
 * adapter and hands the result to the shared recipient-level population in the base builder. It
 * then adds the external address and the rich-text flag. Send-As is read last, and only when the
 * mode is All or SendAsOnly.
 */
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

internal class AdmExchangeMailContactParametersBuilder : AdmExchangeMailParametersBuilder
{
    public AdmExchangeMailContactParametersBuilder(GetMailParametersOperation operation,
        IMailParametersExchangeApiAdapter apiAdapter)
        : base(operation, apiAdapter)
    {
    }

    protected override void BuildMailParametersCore()
    {
        IGetMailParametersCommandBase getMailRecipientCommand;

        // An IADsUser recipient is handled as a mail user. Every other recipient is handled as a
        // contact, and the cast further down expects either command's result to be a
        // MailEnabledPersonPropertySet.
        if (Operation.PureRecipient is IADsUser)
        {
            getMailRecipientCommand =
                new GetMailUserCommand();
        }
        else
        {
            getMailRecipientCommand =
                new GetMailContactCommand();
        }

        // ResultPropertySet is read only after this call has run the command against the
        // recipient.
        ApiAdapter.ExecuteIdentityPSCommand(getMailRecipientCommand, Operation.PureRecipient);

        BuildFromMailEnabledPersonProperties(
            (MailEnabledPersonPropertySet) getMailRecipientCommand.ResultPropertySet);

        // Send-As is read after the mail properties, so in All mode a Send-As failure stored on
        // the result does not stop the other values from being returned.
        if (IsModeAllOrSpecified(GetExchangeParameterMode.SendAsOnly))
        {
            BuildSendAsParameter();
        }
    }

    protected override AdmExchangeMailParameters CreateEmptyMailParameters(ADM_EXCHANGE_VERSION exchangeVersion)
    {
        return new AdmExchangeMailContactParameters(exchangeVersion);
    }

    private void BuildFromMailEnabledPersonProperties(
        MailEnabledPersonPropertySet mailEnabledPersonPropertySet)
    {
        BuildFromMailRecipientProperties(mailEnabledPersonPropertySet);

        // This cast holds because CreateEmptyMailParameters in this class always creates an
        // AdmExchangeMailContactParameters.
        AdmExchangeMailContactParameters mailContactParameters =
            (AdmExchangeMailContactParameters) MailParameters;

        // A null or empty external address is not parsed, so ExternalEmailAddressInternal keeps
        // its default.
        if (!string.IsNullOrEmpty(mailEnabledPersonPropertySet.ExternalEmailAddress))
        {
            mailContactParameters.ExternalEmailAddressInternal =
                AdmExchangeProxyAddress.Parse(mailEnabledPersonPropertySet.ExternalEmailAddress);
        }

        mailContactParameters.UseMapiRichTextFormat =
            mailEnabledPersonPropertySet.UseMapiRichTextFormat;
    }
}
