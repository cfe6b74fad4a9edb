/*
 * Turns pending changes on mail contact or mail user parameters into a PowerShell Set command. The
 * base persister's AddPSCommands runs first. Then a Set command matching the recipient kind is
 * created: an IADsUser gets the mail-user variant and anything else gets the contact variant. Its
 * property set is filled from the recipient-level and contact-level modifications. The command is
 * added only when that property set holds changes. CreateGetRecipientCommand uses the same
 * IADsUser test, so reading and writing target the same recipient type.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

internal class AdmExchangeMailContactParametersPersister :
    AdmExchangeMailParametersPersister
{
    public AdmExchangeMailContactParametersPersister(SetMailParametersOperation operation,
        IAdmObjectReferenceResolver objectReferenceResolver, IMailParametersExchangeApiAdapter apiAdapter)
        : base(operation, objectReferenceResolver, apiAdapter)
    {
    }

    protected override IGetMailParametersCommandBase CreateGetRecipientCommand()
    {
        // This is the same IADsUser test that AddPSCommands uses to choose the Set command.
        if (Operation.PureRecipient is IADsUser)
        {
            return new GetMailUserCommand();
        }

        return new GetMailContactCommand();
    }

    protected override void AddPSCommands(List<IIdentityPowerShellCommand> psCommands)
    {
        base.AddPSCommands(psCommands);

        IIdentityPowerShellCommand cmd;
        MailEnabledPersonPropertySet propertySet;

        // The shared variables let both command variants go through one save-and-insert path,
        // because each exposes a MailEnabledPersonPropertySet.
        if (Operation.PureRecipient is IADsUser)
        {
            SetMailUserCommand mailUserCommand = new SetMailUserCommand();
            cmd = mailUserCommand;
            propertySet = mailUserCommand.PropertySet;
        }
        else
        {
            SetMailContactCommand mailContactCommand = new SetMailContactCommand();
            cmd = mailContactCommand;
            propertySet = mailContactCommand.PropertySet;
        }

        SaveMailContactParameterModifications(propertySet);

        if (propertySet.ContainsModifications())
        {
            // Index 0 puts this command ahead of everything the base call added. A property set
            // without changes adds no command.
            psCommands.Insert(0, cmd);
        }
    }

    private void SaveMailContactParameterModifications(MailEnabledPersonPropertySet propertySet)
    {
        SaveMailRecipientParameterModifications(propertySet);

        // Parameters of another type still had their recipient-level changes saved by the call
        // above, but they get no contact-specific ones.
        if (Operation.MailParameters is not AdmExchangeMailContactParameters mailContactParameters)
        {
            return;
        }

        // Each field is copied only when its ModificationEnabled flag is set, so fields the caller
        // did not touch are left alone.
        if (mailContactParameters.UseMapiRichTextFormatModificationEnabled)
        {
            propertySet.UseMapiRichTextFormat = mailContactParameters.UseMapiRichTextFormat;
        }

        if (mailContactParameters.ExternalEmailAddressModificationEnabled)
        {
            // A null address is written as null. Otherwise the proxy address is written in its
            // string form.
            if (mailContactParameters.ExternalEmailAddressInternal is null)
            {
                propertySet.ExternalEmailAddress = null;
            }
            else
            {
                propertySet.ExternalEmailAddress =
                    mailContactParameters.ExternalEmailAddressInternal.ToString();
            }
        }
    }
}
