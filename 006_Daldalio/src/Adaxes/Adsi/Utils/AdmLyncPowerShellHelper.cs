/*
 * Runs PowerShell commands against a pool's remote endpoint and turns their output, warnings and
 * errors into results, log entries and exceptions. Each ExecuteScript call opens a fresh runspace
 * to the pool's OCSPowerShell URL, with up to three attempts. It then invokes the command, closes
 * the runspace, and throws the first error record's exception if any error was written.
 * GetAvailableLyncPolicies builds a Get-Cs cmdlet call for one policy type with a tag filter. It
 * reduces the returned objects to their Identity strings, with the Tag: prefix removed. Warnings
 * are dropped by their ending text, and the rest are labelled according to the cmdlet's invocation
 * name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Security;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils
{
  internal static class AdmLyncPowerShellHelper
  {
    private const string policyIdentityPropertyName = "Identity";
    private const string policyIdentityTagPrefix = "Tag:";

    /// <summary>
    /// Delegates unchanged, so every caller gets the one-runspace-per-call behaviour of
    /// ExecuteScriptImpl, including its exceptions.
    /// </summary>
    public static IList<PSObject> ExecuteScript(PSCommand command, string poolFqdn, NetworkCredential cred, List<AdmExecutionLogEntry> logEntries)
    {
      return ExecuteScriptImpl(command, poolFqdn, cred, logEntries);
    }

    public static string[] GetAvailableLyncPolicies(NetworkCredential credential, string poolFqdn, ADM_LYNCPOLICY_ENUM policyType, List<AdmExecutionLogEntry> logEntries)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(poolFqdn, "poolFqdn");

      var psResults = ExecuteScript(BuildCommandToGetPolicies(policyType), poolFqdn, credential, logEntries);

      var identities = new List<string>();

      if (psResults != null)
      {
        foreach (var item in psResults)
        {
          // Items that lack an Identity property, or whose value is null, are skipped. The value
          // goes through PowerShell's own type conversion with the invariant culture, so
          // non-string identity objects still become text.
          var propertyInfo = item?.Properties[policyIdentityPropertyName];
          if (propertyInfo != null && propertyInfo.Value != null)
          {
            string itemIdentity = (string)LanguagePrimitives.ConvertTo(propertyInfo.Value, typeof(string), CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(itemIdentity))
            {
              // The prefix is matched ignoring case. For example, Tag:RedirectOnly becomes
              // RedirectOnly, and an identity without the prefix is added as it is.
              if (itemIdentity.StartsWith(policyIdentityTagPrefix, StringComparison.OrdinalIgnoreCase))
              {
                itemIdentity = itemIdentity.Remove(0, policyIdentityTagPrefix.Length);
              }
              identities.Add(itemIdentity);
            }
          }
        }
      }

      return identities.ToArray();
    }

    /// <summary>
    /// Maps each policy type to its Get cmdlet. NONE is refused with UnwillingToPerformException,
    /// and any value not listed is refused with ArgumentOutOfRangeException, so neither case builds
    /// a command.
    /// </summary>
    private static PSCommand BuildCommandToGetPolicies(ADM_LYNCPOLICY_ENUM policyType)
    {
      var scriptCommand = new PSCommand();

      string psCmdText;

      switch (policyType)
      {
        case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_NONE:
          throw new UnwillingToPerformException(Strings.ErrorSkype4bPolicyNotSpecified);
        case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CONFERENCING:
          psCmdText = "Get-CsConferencingPolicy";
          break;
        case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CLIENTVERSION:
          psCmdText = "Get-CsClientVersionPolicy";
          break;
        case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_PIN:
          psCmdText = "Get-CsPinPolicy";
          break;
        case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_EXTERNALACCESS:
          psCmdText = "Get-CsExternalAccessPolicy";
          break;
        case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_ARCHIVING:
          psCmdText = "Get-CsArchivingPolicy";
          break;
        case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_LOCATION:
          psCmdText = "Get-CsLocationPolicy";
          break;
        case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_MOBILITY:
          psCmdText = "Get-CsMobilityPolicy";
          break;
        case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_PERSISTENTCHAT:
          psCmdText = "Get-CsPersistentChatPolicy";
          break;
        case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CLIENT:
          psCmdText = "Get-CsClientPolicy";
          break;
        case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_VOICE:
          psCmdText = "Get-CsVoicePolicy";
          break;
        case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_DIALPLAN:
          psCmdText = "Get-CsDialPlan";
          break;
        default:
          throw new ArgumentOutOfRangeException(Strings.ErrorNotSupportedSkype4bPolicy);
      }

      // The cmdlet goes in first so that the Filter parameter added next attaches to it. Its tag:*
      // pattern is the reason returned identities carry the Tag: prefix stripped by the caller.
      scriptCommand.AddCommand(psCmdText);
      //this parameter excludes Global Policy 
      scriptCommand.AddParameter("Filter", "tag:*");

      return scriptCommand;
    }

    /// <summary>
    /// A new runspace is opened for every call. It is closed in finally even when invocation or
    /// error handling throws, and the using block then disposes it.
    /// </summary>
    private static Collection<PSObject> ExecuteScriptImpl(PSCommand command, string poolFqdn, NetworkCredential cred, List<AdmExecutionLogEntry> logEntries)
    {
      ExceptionHelper.ThrowIfNull(command, nameof(command));
      ExceptionHelper.ThrowIfNullOrEmpty(poolFqdn, "poolFqdn");

      using (var runspace = CreateRunspaceMultipleAttempts(poolFqdn, cred))
      {
        try
        {
          using (var pipeline = System.Management.Automation.PowerShell.Create())
          {
            pipeline.Runspace = runspace;
            pipeline.Commands = command;

            Collection<PSObject> results = pipeline.Invoke();

            // Warnings are read and logged before errors are examined, so they reach logEntries
            // even when the call then throws.
            Collection<WarningRecord> warnings = pipeline.Streams.Warning.ReadAll();

            if (warnings != null && warnings.Count > 0)
            {
              foreach (var warning in warnings)
              {
                if (warning != null && !IgnoreWarning(warning.Message))
                {
                  string prefix = GetWarningPrefix(warning.InvocationInfo);
                  // For example, a warning written by Enable-CsUser is logged as the enable-user
                  // label, a colon and the message. Warnings from cmdlets without a label keep the
                  // bare message.
                  string warningText = string.IsNullOrEmpty(prefix) ? warning.Message : prefix + ": " + warning.Message;
                  var logEntry = new AdmExecutionLogEntry(
                    1,
                    MessageType.Warning,
                    warningText,
                    null);
                  // A null logEntries list is allowed; in that case the warnings are simply not
                  // recorded.
                  logEntries?.Add(logEntry);
                }
              }
            }

            Collection<ErrorRecord> errors = pipeline.Streams.Error.ReadAll();
            if (errors != null && errors.Count > 0)
            {
              // Only the first error record is surfaced, and the results already returned by
              // Invoke are discarded.
              Exception exc = errors[0].Exception;

              throw exc;
            }

            return results;
          }
        }
        finally
        {
          runspace.Close();
        }
      }
    }

    /// <summary>
    /// Picks a label from the name the emitting cmdlet was invoked under, compared ignoring case.
    /// Disable-CsUser, any cmdlet not listed, and a null or empty invocation all give null, so the
    /// message stays unprefixed.
    /// </summary>
    private static string GetWarningPrefix(InvocationInfo invocationInfo)
    {
      if (invocationInfo == null)
      {
        return null;
      }

      string commandName = invocationInfo.InvocationName;
      if (string.IsNullOrEmpty(commandName))
      {
        return null;
      }

      var cmp = StringComparer.OrdinalIgnoreCase;

      if (cmp.Equals(commandName, "Enable-CsUser"))
        return Strings.LyncWarningPrefixEnableUser;
      if (cmp.Equals(commandName, "Set-CsUser"))
        return Strings.LyncWarningPrefixSetUser;
      if (cmp.Equals(commandName, "Disable-CsUser"))
        return null; // On disable Lync-related attributes are actually cleared, no need to publish a warning.

      if (cmp.Equals(commandName, "Grant-CsConferencingPolicy"))
        return Strings.LyncWarningPrefixConferencingPolicy;
      if (cmp.Equals(commandName, "Grant-CsClientVersionPolicy"))
        return Strings.LyncWarningPrefixClientVersionPolicy;
      if (cmp.Equals(commandName, "Grant-CsPinPolicy"))
        return Strings.LyncWarningPrefixPinPolicy;
      if (cmp.Equals(commandName, "Grant-CsExternalAccessPolicy"))
        return Strings.LyncWarningPrefixExternalAccessPolicy;
      if (cmp.Equals(commandName, "Grant-CsArchivingPolicy"))
        return Strings.LyncWarningPrefixArchivingPolicy;
      if (cmp.Equals(commandName, "Grant-CsLocationPolicy"))
        return Strings.LyncWarningPrefixLocationPolicy;
      if (cmp.Equals(commandName, "Grant-CsMobilityPolicy"))
        return Strings.LyncWarningPrefixMobilityPolicy;
      if (cmp.Equals(commandName, "Grant-CsPersistentChatPolicy"))
        return Strings.LyncWarningPrefixPersistentChatPolicy;
      if (cmp.Equals(commandName, "Grant-CsClientPolicy"))
        return Strings.LyncWarningPrefixClientPolicy;

      return null;
    }

    /// <summary>
    /// Null or empty messages are not logged, nor are messages ending with the not-changed phrase
    /// in English, German or French, compared ignoring case.
    /// </summary>
    private static bool IgnoreWarning(string warning)
    {
      if (string.IsNullOrEmpty(warning))
      {
        return true;
      }
      if (warning.EndsWith("was not changed.", StringComparison.OrdinalIgnoreCase)
        || warning.EndsWith("wurde nicht geändert.", StringComparison.OrdinalIgnoreCase)
        || warning.EndsWith("n’a pas été modifié.", StringComparison.OrdinalIgnoreCase))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Calls CreateRunspace at most three times in total: one first attempt and two retries.
    /// Exceptions from the retries are swallowed. If every attempt fails, the first attempt's
    /// exception is rethrown, so the caller sees the original cause.
    /// </summary>
    private static Runspace CreateRunspaceMultipleAttempts(string poolFqdn, NetworkCredential cred)
    {
      const int attempts = 3;

      Exception firstException;
      try
      {
        return CreateRunspace(poolFqdn, cred);
      }
      catch (Exception exc)
      {
        firstException = exc;
      }

      for (int attempt = 1; attempt < attempts; attempt++)
      {
        try
        {
          return CreateRunspace(poolFqdn, cred);
        }
        catch (Exception)
        {
        }
      }

      throw firstException;
    }

    private static Runspace CreateRunspace(string poolFqdn, NetworkCredential cred)
    {
      string serverUrl = string.Format(CultureInfo.InvariantCulture, "https://{0}/OCSPowerShell", poolFqdn);

      using (SecureString secureString = new SecureString())
      {
        PSCredential psCred = null;
        AuthenticationMechanism authMechanism;

        // With a credential, the password is copied character by character into the SecureString,
        // and the user name comes from PrincipalCracker.ToKerberosStyleName applied to the user
        // name and domain; default authentication is used. Without a credential, no PSCredential
        // is passed and negotiation uses implicit credentials.
        if (cred != null)
        {
          string password = cred.Password;

          for (int i = 0; i < password.Length; i++)
          {
            char c = password[i];
            secureString.AppendChar(c);
          }

          psCred = new PSCredential(PrincipalCracker.ToKerberosStyleName(cred.UserName, cred.Domain), secureString);
          authMechanism = AuthenticationMechanism.Default;
        }
        else
        {
          authMechanism = AuthenticationMechanism.NegotiateWithImplicitCredential;
        }

        var runspaceConfiguration = new WSManConnectionInfo(
          new Uri(serverUrl),
          "http://schemas.microsoft.com/powershell/Microsoft.PowerShell",
          psCred);
        runspaceConfiguration.AuthenticationMechanism = authMechanism;

        Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
        try
        {
          runspace.Open();
          return runspace;
        }
        catch (Exception)
        {
          runspace.Dispose();
          throw;
        }
      }
    }
  }
}
