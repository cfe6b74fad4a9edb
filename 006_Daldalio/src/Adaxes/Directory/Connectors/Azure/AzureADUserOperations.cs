/*
 * Supplies the Azure AD versions of user directory operations. Every home-directory, share and
 * computer-join operation throws NotSupportedException. The inactivity and sign-in ticket checks
 * read attributes through the shared connector. The inactivity estimate folds in the on-premises
 * sync source's dates when one is returned. The ticket check reads the disabled flag and Azure ID,
 * then fetches session and password-change times from a backend store built for the object's
 * managed domain. Factory overrides hand that same connector to the password, Lync and Microsoft
 * 365 sub-operation objects.
 */
using System;
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

/// <summary>
/// The generic arguments fix the connector and sub-operation types the base class works with, and
/// the three Create* overrides below must return exactly these types.
/// </summary>
internal class AzureADUserOperations
    : DirectoryConnectorUserOperations
        <
            AzureADDirectoryConnector
            , AzureADPasswordOperations
            , AzureADLyncOperations
            , AzureADM365Operations
        >
{
    public AzureADUserOperations(AzureADDirectoryConnector connector)
        : base(connector)
    {
    }

    public override void CreateHomeDirectory(
        AdsPath objectPath
        , string directoryPath
        , string driveLetter
        , ADM_USERACCESSPERMISSION_ENUM permissionsForAccess
        , bool inheritPermissionsFromParent
        , bool setUserAsOwnerArg
        , DirectoryConnectorOperationContext context
    )
    {
        // Throws before reading any argument, so no path, share or permission is touched.
        throw new NotSupportedException(DirectoryStrings.OperationNotSupportedAzureAD);
    }

    public override void MoveHomeDirectory(
        AdsPath objectPath
        , string destinationFolderPath
        , string nameOfShare
        , DirectoryConnectorOperationContext context
    )
    {
        throw new NotSupportedException(DirectoryStrings.OperationNotSupportedAzureAD);
    }

    public override void DeleteHomeDirectory(
        AdsPath objectPath
        , ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition
        , DirectoryConnectorOperationContext context
    )
    {
        throw new NotSupportedException(DirectoryStrings.OperationNotSupportedAzureAD);
    }

    public override void ShareHomeDirectory(
        AdsPath objectPath
        , string nameOfShare
        , string shareComment
        , int concurrentConnectionsLimit
        , ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone
        , ADM_USERACCESSPERMISSION_ENUM permissionsForUser
        , DirectoryConnectorOperationContext context
    )
    {
        throw new NotSupportedException(DirectoryStrings.OperationNotSupportedAzureAD);
    }

    public override void DeleteShare(
        AdsPath objectPath
        , DirectoryConnectorOperationContext context
    )
    {
        throw new NotSupportedException(DirectoryStrings.OperationNotSupportedAzureAD);
    }

    public override void ArchiveHomeDirectory(
        AdsPath objectPath
        , string archiveFilePathArg
        , int compressionLevelArg
        , DirectoryConnectorOperationContext context
    )
    {
        throw new NotSupportedException(DirectoryStrings.OperationNotSupportedAzureAD);
    }

    public override TimeSpan GetApproximateInactiveAccountDuration(
        AdsPath objectPath
        , DirectoryConnectorOperationContext context
    )
    {
        // Azure-side dates use whenCreated for the creation time, while the on-premises query
        // below asks for createTimeStamp in that slot.
        var attributes = new string[]
        {
            "whenCreated",
            "lastLogonTimestamp",
            "pwdLastSet"
        };

        var azureResult = Connector.GetObject(objectPath, attributes, suppressNotFoundException: true, context);

        var onPremSyncAttributes = new string[]
        {
            "createTimeStamp",
            "lastLogonTimestamp",
            "pwdLastSet"
        };

        // Looks up the on-premises object this Azure object is synced from. The flag asks for no
        // exception when that domain is not managed.
        var result = DirectoryConnectorProvider.Instance
            .AzureADConnector
            .GetOnPremiseSyncSource(objectPath, onPremSyncAttributes, throwIfOnPremiseDomainNotManaged: false, context);

        var inactiveDate = GetApproximateInactiveAccountDuration(azureResult);

        if (result != null)
        {
            var onPremInactiveDate = GetApproximateInactiveAccountDuration(result);

            // When a sync source exists, its estimate and the Azure one are combined into the
            // single date used below.
            inactiveDate = CalculateMaxInactivityDurationValue(
                inactiveDate
                , onPremInactiveDate
            );
        }

        // inactiveDate is a DateTime, so the span is measured back from local time now. For
        // example, a date 40 days ago yields about 40 days.
        return DateTime.Now.Subtract(inactiveDate);
    }

    public override void SetUserOrGroupThatCanJoinComputerToDomain(
        AdsPath objectPath
        , Sid sid
        , DirectoryConnectorOperationContext context
    )
    {
        throw new NotSupportedException(DirectoryStrings.OperationNotSupportedAzureAD);
    }

    public override AuthTicketRevokeReason? GetAuthTicketRevokeReason(
        AdsPath objectPath
        , AuthenticationTicketInfo ticket
        , DirectoryConnectorOperationContext context
    )
    {
        var attributes = new string[]
        {
            "userAccountControl",
            "pwdLastSet",
            "adm-AzureId"
        };

        var searchResult = Connector.GetObject(objectPath, attributes, suppressNotFoundException: true, context);

        var uac = searchResult.GetValue<int>("userAccountControl");

        // Bit 0x2 of userAccountControl is the account-disabled flag. It is checked first, so a
        // disabled account is reported without any store lookup.
        if ((uac & 2) != 0)
        {
            // Azure account is disabled.
            return AuthTicketRevokeReason.AccountDisabled;
        }

        var managedDomain = ManagedDomainServices.GetManagedDomainFor(
            objectPath
        );

        var azureDomain = (AzureADManagedDomain)managedDomain;
        var store = new AzureADObjectBackendStore(azureDomain);

        var azureId = searchResult.GetValue<string>("adm-AzureId");
        if (azureId == null)
        {
            //  Without an Azure ID there is no way to figure out why the ticket was revoked.
            return null;
        }

        // Only the password-change and session-valid-from timestamps are projected, so the store
        // query fetches just those two fields.
        var azureUser = store.GetAzureUser(
            azureId
            , user => new
            {
                user.LastPasswordChangeDateTime,
                user.SignInSessionsValidFromDateTime,
            });

        if (azureUser == null)
        {
            return null;
        }

        //  Apply a 30 second delta here, because otherwise if a service principal
        //  uses its own ticket, Adaxes server will quickly revoke that same ticket
        var delta = TimeSpan.FromSeconds(-30);

        // Both checks move the Azure time 30 seconds earlier and compare the result with the
        // ticket issue time. For a ticket issued at 12:00:00, sessions valid from 12:00:20 give
        // 11:59:50, which is not later, so nothing is revoked. Sessions valid from 12:00:40 give
        // 12:00:10, which is later, so the ticket is revoked.
        if (azureUser.SignInSessionsValidFromDateTime is { } signInSessionsValidFrom
            && signInSessionsValidFrom.UtcDateTime.Add(delta) > ticket.IssuedAtUtc)
        {
            //  If tokens expired, first check if it was a password change
            if (azureUser.LastPasswordChangeDateTime is { } lastPasswordChange
                && lastPasswordChange.UtcDateTime.Add(delta) > ticket.IssuedAtUtc)
            {
                return AuthTicketRevokeReason.PasswordReset;
            }

            // Sessions were invalidated after the ticket was issued and no later password change
            // accounts for it, so the revocation is reported as explicit.
            return AuthTicketRevokeReason.ExplicitRevoke;
        }

        // There is no reason to revoke the ticket
        return null;
    }

    /// <summary>
    /// Each factory passes this instance's Connector, so the sub-operation objects act on the same
    /// connector as the user operations.
    /// </summary>
    protected override AzureADPasswordOperations CreatePasswordOperations()
    {
        return new AzureADPasswordOperations(Connector);
    }

    protected override AzureADLyncOperations CreateLyncOperations()
    {
        return new AzureADLyncOperations(Connector);
    }

    protected override AzureADM365Operations CreateM365Operations()
    {
        // The M365 operations also receive the process-wide API and mailer factory instances.
        return new AzureADM365Operations(
            Connector
            , M365ApiFactory.Instance
            , MailerFactory.Instance
        );
    }
}
