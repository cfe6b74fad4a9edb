/*
 * Decides whether the email address policy setting applies to a mailbox, and reads it from the
 * matching on-premises remote mailbox. It goes on only with an adapter that supports on-premises
 * calls and a recipient that exposes sync source info. Both low bits of that info must be set for
 * the option to count as supported, so 3 or 7 pass and 1 fails. It then finds the remote mailbox,
 * queries it and copies EmailAddressPolicyEnabled. When the object is absent or not found, it
 * records a no-remote-mailbox error instead.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
  internal abstract partial class AdmExchangeMailboxParametersBuilderBase : AdmExchangeMailParametersBuilder
  {
    protected void InitEmailAddressPolicyEnabledFromRemoteMailbox()
    {
      var powerShellApiAdapter = ApiAdapter as IMailParametersM365ExchangeApiAdapter;
      if (powerShellApiAdapter == null)
        return;

      var kwOperation = Operation.PureRecipient as IAdmExchangeMailOps2;
      if (kwOperation == null)
        return;

      if (((int)kwOperation.SyncSourceInfo & 3) != 3)
      {
        MailParameters.IsEmailAddressPolicyEnabledSupportedInternal = false;
        return;
      }

      MailParameters.IsEmailAddressPolicyEnabledSupportedInternal = true;

      IAdmObject onPremiseRemoteMailboxObject;
      if (!powerShellApiAdapter.HasOnPremiseRemoteMailbox(Operation, out onPremiseRemoteMailboxObject))
      {
        MailParameters.SetEmailAddressPolicyEnabledError = AdsiStrings.ErrorOptionNoRemoteMailbox;
        return;
      }

      var cmd = new GetRemoteMailboxCommand();

      try
      {
        powerShellApiAdapter.ExecuteIdentityPSCommandOnPremise(cmd, onPremiseRemoteMailboxObject);
      }
      catch (PowerlessExchangeApiException)
      {
        // This catch and the general one below end silently, leaving both the policy value and the
        // error unset.
        return;
      }
      catch (System.Management.Automation.RemoteException rmtEx)
      {
        // Only a not-found error from the remote side is reported; other remote errors are
        // dropped.
        if (PowerShellHelper.IsInstanceOfType(rmtEx.SerializedRemoteException, "Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
        {
          // It means that remote mailbox was not found
          MailParameters.SetEmailAddressPolicyEnabledError = AdsiStrings.ErrorOptionNoRemoteMailbox;
        }

        return;
      }
      catch (Exception)
      {
        return;
      }

      var remoteMailboxPropertySet = cmd.ResultPropertySet;
      if (remoteMailboxPropertySet == null)
      {
        MailParameters.SetEmailAddressPolicyEnabledError = AdsiStrings.ErrorOptionNoRemoteMailbox;
        return;
      }

      MailParameters.EmailAddressPolicyEnabled = remoteMailboxPropertySet.EmailAddressPolicyEnabled;
    }
  }
}
