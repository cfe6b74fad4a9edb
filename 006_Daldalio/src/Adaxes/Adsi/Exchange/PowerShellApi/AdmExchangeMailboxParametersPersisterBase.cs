/*
 * Shared persister logic for mailbox-type recipients. TrySaveEmailAddressPolicyEnabledForM365
 * handles the email-address-policy flag for cloud recipients synced from on-premises by setting it
 * on the matching on-premises remote mailbox. It returns true only when that command succeeds, and
 * it reports a missing remote mailbox through customError instead of throwing. SaveMailboxRights
 * gathers the owner change and the permission list or per-trustee modifications, and resolves all
 * trustees. It converts them into ACE modifications against the mailbox's current security
 * descriptor and appends the resulting commands to the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

internal abstract class AdmExchangeMailboxParametersPersisterBase : AdmExchangeMailParametersPersister
{
    protected AdmExchangeMailboxParametersPersisterBase(SetMailParametersOperation operation,
        IAdmObjectReferenceResolver objectReferenceResolver, IMailParametersExchangeApiAdapter apiAdapter)
        : base(operation, objectReferenceResolver, apiAdapter)
    {
    }

    protected override bool TrySaveEmailAddressPolicyEnabledForM365(bool newValue, out string customError)
    {
        customError = null;

        // Only an M365 adapter can reach the on-premises side. With any other adapter the method
        // returns false and customError stays null.
        if (ApiAdapter is not IMailParametersM365ExchangeApiAdapter m365ExchangeApiAdapter)
        {
            return false;
        }

        if (Operation.PureRecipient is not IAdmExchangeMailOps2 mailOps2)
        {
            return false;
        }

        // Both flags must be set. For example, a recipient with only SyncedObject fails the masked
        // comparison and returns false.
        if ((mailOps2.SyncSourceInfo & (ExchangeRecipientSyncSourceOptions.MasterOnPremise |
                                        ExchangeRecipientSyncSourceOptions.SyncedObject)) !=
            (ExchangeRecipientSyncSourceOptions.MasterOnPremise | ExchangeRecipientSyncSourceOptions.SyncedObject))
        {
            return false;
        }

        if (!m365ExchangeApiAdapter.HasOnPremiseRemoteMailbox(Operation, out IAdmObject onPremiseMailbox))
        {
            customError = AdsiStrings.ErrorEmailAddressPolicyEnabledNoRemoteMailbox;
            return false; // do not throw anything -> error is treated like a warning
        }

        // Only EmailAddressPolicyEnabled is placed in the property set, so the command targets
        // just that field on the on-premises mailbox found above.
        SetRemoteMailboxCommand cmd = new SetRemoteMailboxCommand
        {
            PropertySet =
            {
                EmailAddressPolicyEnabled = newValue
            }
        };

        try
        {
            m365ExchangeApiAdapter.ExecuteIdentityPSCommandOnPremise(cmd, onPremiseMailbox);
            return true;
        }
        catch (PowerlessExchangeApiException)
        {
            return false;
        }
        catch (RemoteException ex)
        {
            // A not-found error from the remote side gets the same custom error as a missing
            // remote mailbox. Any other remote error returns false with customError left null.
            if (PowerShellHelper.IsInstanceOfType(ex.SerializedRemoteException,
                    "Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
            {
                customError = AdsiStrings.ErrorEmailAddressPolicyEnabledNoRemoteMailbox;
                return false; // do not throw anything -> error is treated like a warning
            }

            return false;
        }
        catch (Exception)
        {
            // Any other failure returns false without a custom error.
            return false;
        }
    }

    protected void SaveMailboxRights(List<IIdentityPowerShellCommand> psCommands,
        AdmExchangeMailboxRights mailboxRights)
    {
        try
        {
            AdmObjectReference newOwner = null;
            // An owner is applied only when the new owner is non-null. A cleared owner only adds a
            // warning and produces no owner change.
            if (mailboxRights.OwnerModificationEnabled)
            {
                if (mailboxRights.OwnerInternal is not null)
                {
                    newOwner = mailboxRights.OwnerInternal;
                }
                else
                {
                    Operation.AddWarning(AdsiStrings.WarningNewMailboxOwnerNotSpecified);
                }
            }

            IList<AceModification> aceModifications = null;

            AdmExchangeMailboxPermission[] permissions = null;
            if (mailboxRights.PermissionsModificationEnabled)
            {
                // A full permission list and individual modifications can both be present. Either
                // one triggers the ACE conversion below.
                permissions = mailboxRights.GetPermissionsInternal();
            }

            AdmExchangeMailboxRightsModification[] modifications =
                mailboxRights.GetModificationsInternal();

            if (permissions is not null || (modifications is not null && modifications.Length != 0))
            {
                // Keys are compared through PrincipalReferenceEqualityComparer rather than by
                // default equality.
                Dictionary<AdmObjectReference, bool> autoMappingModifications =
                    new Dictionary<AdmObjectReference, bool>(PrincipalReferenceEqualityComparer.Instance);

                // construct trustee reference list
                List<AdmObjectReference> trusteeReferences = new List<AdmObjectReference>();
                if (permissions is not null)
                {
                    foreach (AdmExchangeMailboxPermission permission in permissions)
                    {
                        trusteeReferences.Add(permission.TrusteeInternal);

                        AddAutoMappingModification(autoMappingModifications, mailboxRights, permission);
                    }
                }

                if (modifications is not null)
                {
                    foreach (AdmExchangeMailboxRightsModification modification in modifications)
                    {
                        trusteeReferences.Add(modification.PermissionInternal.TrusteeInternal);

                        // Only appended permissions can add auto-mapping entries. Other operations
                        // still contribute their trustee for resolution.
                        if (modification.Operation ==
                            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND) // a new permission
                        {
                            AddAutoMappingModification(autoMappingModifications, mailboxRights,
                                modification.PermissionInternal);
                        }
                    }
                }

                // All trustees are resolved in one call before the descriptor conversion uses
                // them.
                ObjectReferenceResolver.ResolveObjectReferences(trusteeReferences);

                aceModifications = ApiAdapter.SecurityDescriptorProvider
                    .GetMailboxSecurityDescriptor(Operation.PureRecipient)
                    .ConvertToAceModifications(permissions, modifications, autoMappingModifications);
            }

            // When there is neither a new owner nor any ACE change, no command is added.
            if (newOwner is not null || aceModifications is not null)
            {
                IList<IdentityPowerShellCommand> modifyCommands = ApiAdapter.SecurityDescriptorProvider
                    .ModifyMailboxSecurityDescriptor(newOwner, aceModifications);
                psCommands.AddRange(modifyCommands);
            }
        }
        catch (PowerlessExchangeApiException)
        {
            // PowerlessExchangeApiException is rethrown unchanged. Every other exception is
            // wrapped in a DirectoryComException with its message and the fixed Win32 code.
            throw;
        }
        catch (Exception ex)
        {
            throw new DirectoryComException(
                string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorModifyMailboxRightsTemplate, ex.Message),
                ComHresult.FromWin32(8245));
        }
    }

    private static void AddAutoMappingModification(Dictionary<AdmObjectReference, bool> autoMappingModifications,
        AdmExchangeMailboxRights mailboxRights, AdmExchangeMailboxPermission permission)
    {
        // Only permissions that include full access take part in auto-mapping.
        if ((permission.AllowedRights & ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS) == 0)
        {
            return;
        }

        bool? autoMapping = mailboxRights.GetAutoMappingModification(permission.TrusteeInternal);
        // A trustee without an auto-mapping setting is skipped. The first entry for a trustee is
        // kept, and later permissions for the same trustee do not overwrite it.
        if (autoMapping is not null && !autoMappingModifications.ContainsKey(permission.TrusteeInternal))
        {
            autoMappingModifications.Add(permission.TrusteeInternal, autoMapping.Value);
        }
    }
}
