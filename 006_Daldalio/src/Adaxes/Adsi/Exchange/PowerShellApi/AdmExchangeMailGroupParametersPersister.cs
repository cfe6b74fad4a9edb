/*
 * Writes distribution group parameter changes back through a Set distribution-group PowerShell
 * command. After the base persister adds its commands, the recipient-level and group-level
 * modifications are saved into a single property set. The command is added only if that set holds
 * changes. Each group field is copied only when its modification flag is set, and the expansion
 * server reference is first converted to an API-specific id. Member join and depart restrictions
 * need an API version of at least Exchange 2010. Modifying either one on an older version throws
 * NotSupportedException while the command list is being built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Resources;
using AdsiStrings = Daldalio.Adaxes.Resources.AdsiStrings;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

internal class AdmExchangeMailGroupParametersPersister :
    AdmExchangeMailParametersPersister
{
    public AdmExchangeMailGroupParametersPersister(SetMailParametersOperation operation,
        IAdmObjectReferenceResolver objectReferenceResolver, IMailParametersExchangeApiAdapter apiAdapter)
        : base(operation, objectReferenceResolver, apiAdapter)
    {
    }

    protected override IGetMailParametersCommandBase CreateGetRecipientCommand()
    {
        return new GetDistributionGroupCommand();
    }

    protected override void AddPSCommands(List<IIdentityPowerShellCommand> psCommands)
    {
        base.AddPSCommands(psCommands);

        SetDistributionGroupCommand setDistributionGroupCommand = new SetDistributionGroupCommand();
        // The property set must be filled before ContainsModifications is checked, because that
        // check decides whether the command is added at all.
        SaveMailGroupParameterModifications(setDistributionGroupCommand.PropertySet);

        if (setDistributionGroupCommand.PropertySet.ContainsModifications())
        {
            // bypass source forest check if conditions is as follows
            if (Operation.MailParameters.GrantSendOnBehalfToModificationEnabled &&
                Operation.ExchangeOrganization.Location == ExchangeLocation.ExchangeOnline)
            {
                // This flag is set only for Exchange Online, and only when send-on-behalf is among
                // the changes. Any other combination leaves the flag at its default.
                setDistributionGroupCommand.BypassSecurityGroupManagerCheck = true;
            }

            // Index 0 places this command before the commands the base call added. A property set
            // without changes adds nothing.
            psCommands.Insert(0, setDistributionGroupCommand);
        }
    }

    private void SaveMailGroupParameterModifications(MailEnabledGroupPropertySet propertySet)
    {
        SaveMailRecipientParameterModifications(propertySet);

        // When the parameters are not group parameters, only the recipient-level changes saved
        // above apply.
        if (Operation.MailParameters is not AdmExchangeMailGroupParameters mailGroupParameters)
        {
            return;
        }

        if (mailGroupParameters.ExpansionServerModificationEnabled)
        {
            // The reference is converted with ConversionType.General into the id form the Set
            // command takes.
            propertySet.ExpansionServer =
                ApiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(
                    mailGroupParameters.ExpansionServerInternal,
                    ConversionType.General);
        }

        // Each of these flags is copied only when its own modification flag is set. Unflagged
        // fields stay out of the command.
        if (mailGroupParameters.SendOofMessageToOriginatorModificationEnabled)
        {
            propertySet.SendOofMessageToOriginator = mailGroupParameters.SendOofMessageToOriginator;
        }

        if (mailGroupParameters.ReportToOriginatorModificationEnabled)
        {
            propertySet.ReportToOriginator = mailGroupParameters.ReportToOriginator;
        }

        if (mailGroupParameters.ReportToManagerModificationEnabled)
        {
            propertySet.ReportToManager = mailGroupParameters.ReportToManager;
        }

        if (mailGroupParameters.MemberJoinRestrictionModificationEnabled)
        {
            // On API versions older than Exchange 2010 this field cannot be written. The exception
            // names MemberJoinRestriction through the Exchange 2007 message template.
            if (ApiAdapter.ApiVersion < Interop.Adsi.Exchange.ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorParameterNotSupportedExchange2007Template,
                    ExchangeParameterNames.MemberJoinRestriction));
            }

            propertySet.MemberJoinRestriction = mailGroupParameters.MemberJoinRestriction;
        }

        if (mailGroupParameters.MemberDepartRestrictionModificationEnabled)
        {
            // This is the same version gate as for the join restriction. It is reached only when
            // the depart restriction is actually being modified.
            if (ApiAdapter.ApiVersion < Interop.Adsi.Exchange.ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorParameterNotSupportedExchange2007Template,
                    ExchangeParameterNames.MemberDepartRestriction));
            }

            propertySet.MemberDepartRestriction = mailGroupParameters.MemberDepartRestriction;
        }
    }
}
