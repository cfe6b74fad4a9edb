/*
 * Opens a remote PowerShell runspace pool against an on-premises Exchange organization by trying
 * its servers one by one until a connection opens. GetSuitableServers narrows the organization's
 * servers by the configured allow-list and the required version. The per-server CreateRunspacePool
 * builds the connection URI, chooses an authentication mechanism, shapes the user name to fit it,
 * and opens the pool. Per-server failures are gathered. They are logged as a warning when a later
 * server succeeds; otherwise they are logged and folded into one thrown exception. The password is
 * kept as a SecureString from construction until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Management.Automation;
using System.Management.Automation.Remoting;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Security;
using System.Text;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

/// <summary>
/// Represent the Exchange On-Premises command executor that uses the PowerShell remoting.
/// </summary>
internal class OnPremiseRemotePowerShellCommandExecutor : RemotePowerShellCommandExecutor
{
    private readonly OnPremiseExchangeOrganization exchangeOrganization;
    private readonly ADM_EXCHANGE_VERSION exchangeVersion;
    private readonly NetworkCredential credential;
    /// <summary>
    /// SecureString copy of the credential password, built once and shared by every PSCredential
    /// this executor creates; it is null when no credential was given and after disposal.
    /// </summary>
    private SecureString password;

    public OnPremiseRemotePowerShellCommandExecutor(
        ADM_EXCHANGE_VERSION exchangeVersion,
        OnPremiseExchangeOrganization exchangeOrganization,
        NetworkCredential credential,
        ITracer tracer
    )
        : base(tracer)
    {
        this.exchangeVersion = exchangeVersion;
        this.exchangeOrganization = exchangeOrganization;
        this.credential = credential;
        // With a null credential the password stays null and no PSCredential is built later, so
        // sessions run under the caller's identity.
        if (credential != null)
        {
            password = AdsiConvert.ConvertToSecureString(credential.Password);
        }
    }

    protected override RunspacePool CreateRunspacePool()
    {
        // The trace record is created before server selection so that the finally block can write
        // it on success and on failure alike.
        var trace = new TraceRecord(
            string.Format(
                CultureInfo.InvariantCulture,
                AdsiStrings.ExchangePSTraceSelectingServerTemplate,
                exchangeOrganization.DisplayName
            )
        );

        try
        {
            List<Exchange.Configuration.ExchangeServer> exchangeServers = GetSuitableServers();
            // An empty list means no server passed both the allow-list and version filters, which
            // gets its own message instead of a connection error.
            if (exchangeServers.Count == 0)
            {
                throw new PowerlessExchangeApiException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorNotExchangeServerFoundTemplate,
                        exchangeOrganization.DisplayName
                    )
                );
            }

            RunspacePool runspacePool = null;
            // Keyed case-insensitively by server name, so two servers whose names differ only in
            // case keep just the later error.
            var errorByServerName = new Dictionary<string, Exception>(
                exchangeServers.Count,
                StringComparer.OrdinalIgnoreCase
            );
            foreach (Exchange.Configuration.ExchangeServer server in exchangeServers)
            {
                try
                {
                    // The first server whose pool opens wins and the break stops the search;
                    // errors from servers tried before it stay in the dictionary and are reported
                    // as a warning below.
                    runspacePool = CreateRunspacePool(server);
                    trace.SetResult(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            AdsiStrings.ExchangePSTraceServerConnectedTemplate,
                            server.Name,
                            runspacePool.GetMaxRunspaces()
                        )
                    );
                    break;
                }
                catch (Exception ex)
                {
                    errorByServerName[server.Name] = ex;
                }
            }

            // Two texts are built: a full one using each exception's ToString for the event log,
            // and a short one of messages only for the thrown exception.
            string logErrorMessage = null,
                exceptionErrorMessage = null;
            StringBuilder serverErrorText = null;
            if (errorByServerName.Count > 0)
            {
                serverErrorText = new StringBuilder();
                var serverErrorBuilder = new StringBuilder();
                int i = 0;
                foreach (var error in errorByServerName)
                {
                    serverErrorText.AppendFormat(
                        CultureInfo.CurrentCulture,
                        "{0}: {1}",
                        error.Key,
                        error.Value.ToString()
                    );
                    serverErrorText.AppendLine();

                    // With exactly one failure the exception text is that message alone, without
                    // the server name.
                    if (errorByServerName.Count == 1)
                    {
                        serverErrorBuilder.Append(error.Value.Message);
                    }
                    else if (i < 5) // Limitation only for exception, otherwise it is very messy.
                    {
                        // Only the first five failures (i from 0 to 4) go into the exception text,
                        // while the log text still gets every server.
                        serverErrorBuilder.AppendFormat(
                            CultureInfo.CurrentCulture,
                            "{0}: {1}",
                            error.Key,
                            error.Value.Message
                        );

                        // A newline separates listed entries but is not added after the last one
                        // shown; with 3 errors, newlines follow entries 0 and 1; with 7 errors,
                        // they follow entries 0 to 3.
                        if (i < errorByServerName.Count - 1 && i < 4)
                        {
                            serverErrorBuilder.AppendLine();
                        }
                    }
                    i++;
                }

                logErrorMessage = string.Format(
                    CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorEstablishRemotePowerShellTemplate,
                    serverErrorText.ToString()
                );
                // After the loop i equals the number of failed servers.
                if (i == 1)
                {
                    exceptionErrorMessage = serverErrorBuilder.ToString();
                }
                else
                {
                    // When five or more servers failed, a pointer to the event log for the
                    // remaining errors is appended.
                    if (i >= 5)
                    {
                        serverErrorBuilder.AppendLine();
                        serverErrorBuilder.Append(AdsiStrings.SeeAdaxesEventLogForOtherServerErrors);
                    }
                    exceptionErrorMessage = string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorConnectExchangeServersTemplate,
                        serverErrorBuilder.ToString()
                    );
                }
            }

            // Success after earlier failures: the per-server errors are logged as a warning and
            // the pool is returned.
            if (runspacePool != null)
            {
                if (!string.IsNullOrEmpty(logErrorMessage))
                {
                    Logger.Log(
                        id: 1317,
                        arg1: serverErrorText,
                        options: new LogMessageOptions { MessageType = MessageType.Warning }
                    );
                }
                return runspacePool;
            }

            // Every tried server failed, so the errors are logged with default options before
            // throwing.
            if (!string.IsNullOrEmpty(logErrorMessage))
            {
                Logger.Log(
                    id: 1317,
                    arg1: serverErrorText,
                    options: null
                );
            }

            // Falls back to a generic message when no per-server error text was collected.
            if (string.IsNullOrEmpty(exceptionErrorMessage))
            {
                exceptionErrorMessage = AdsiStrings.ErrorNoExchangeServerRemotePowerShell;
            }
            throw new PowerlessExchangeApiException(exceptionErrorMessage);
        }
        catch (Exception ex)
        {
            // The trace takes the message of any exception, including the ones thrown above, and
            // the bare throw keeps the original stack.
            trace.SetResult(ex.Message);
            throw;
        }
        finally
        {
            // When Tracer is null the record is simply not written.
            Tracer?.WriteRecord(trace);
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        // The password is disposed only on explicit disposal, after the base class has released
        // its resources.
        if (disposing && (password != null))
        {
            password.Dispose();
            password = null;
        }
    }

    private RunspacePool CreateRunspacePool(Exchange.Configuration.ExchangeServer exchangeServer)
    {
        // Membership in the current computer's forest decides the default URI scheme and the
        // default authentication mechanism.
        bool isFromCurrentForest =
            ((OnPremiseExchangeOrganization)exchangeServer.Organization).IsFromCurrentComputerForest();

        ExchangePowerShellRemotingConfigurationSettings settings =
            ExchangeConfigurationSettings.Instance.PowerShellSettings.GetRemotingSettings(exchangeServer.Name);

        string connectionUriTemplate;
        if (string.IsNullOrEmpty(settings.ConnectionUriTemplate))
        {
            if (isFromCurrentForest)
            {
                connectionUriTemplate = "http://{0}/PowerShell";
            }
            else
            {
                connectionUriTemplate = "https://{0}/PowerShell";
            }
        }
        else
        {
            connectionUriTemplate = settings.ConnectionUriTemplate;
        }


        // The FQDN is preferred and the server name is used only when the FQDN is null or empty.
        string serverFqdn = !string.IsNullOrEmpty(exchangeServer.Fqdn) ? exchangeServer.Fqdn : exchangeServer.Name;
        string connectionUriText = string.Format(CultureInfo.InvariantCulture, connectionUriTemplate, serverFqdn);

        AuthenticationMechanism authenticationMechanism;
        // Default resolves to Kerberos inside the forest and Negotiate outside; any other setting
        // is cast directly, so its numeric values must match AuthenticationMechanism.
        if (settings.AuthenticationType == RemotePowerShellAuthMechanism.Default)
        {
            if (isFromCurrentForest)
            {
                // Using Kerberos is preferred for PowerShell sessions in  the domain
                authenticationMechanism = AuthenticationMechanism.Kerberos;
            }
            else
            {
                authenticationMechanism = AuthenticationMechanism.Negotiate;
            }
        }
        else
        {
            authenticationMechanism = (AuthenticationMechanism)settings.AuthenticationType;
        }

        PSCredential psCredential = null;

        // We will use the current user's session when credential is null.
        if (credential != null)
        {
            // The user name format depends on the authentication mechanism.
            switch (authenticationMechanism)
            {
                case AuthenticationMechanism.Kerberos:
                    // For Kerberos authentication we need Kerberos style names.
                    psCredential = new PSCredential(
                        PrincipalCracker.ToKerberosStyleName(credential.UserName, credential.Domain),
                        password
                    );
                    break;

                case AuthenticationMechanism.Basic:
                    // Basic passes the credential's UserName unchanged, without the domain.
                    psCredential = new PSCredential(credential.UserName, password);
                    break;

                // Negotiate and Digest both receive the name produced by ToNetbiosName from user
                // name and domain.
                case AuthenticationMechanism.Negotiate:
                case AuthenticationMechanism.Digest:
                    psCredential = new PSCredential(
                        PrincipalCracker.ToNetbiosName(credential.UserName, credential.Domain),
                        password
                    );
                    break;

                default:
                    // Extract the user name from the credential.
                    psCredential = new PSCredential(NetworkCredentialHelper.ExtractUserName(credential), password);
                    break;
            }
        }

        // The connection targets the Exchange shell URI on the chosen server; the certificate
        // checks come from per-server settings and the open timeout comes from the base class.
        var connectionInfo = new WSManConnectionInfo(
            new Uri(connectionUriText),
            "http://schemas.microsoft.com/powershell/Microsoft.Exchange",
            psCredential
        )
        {
            AuthenticationMechanism = authenticationMechanism,
            SkipCACheck = settings.SkipCACheck,
            SkipCNCheck = settings.SkipCNCheck,
            SkipRevocationCheck = settings.SkipRevocationCheck,
            OpenTimeout = RunspaceOpenTimeoutMs,
        };

        // The configured MaxRunspaceNumber is the pool's upper bound, while the lower bound is 1.
        int maxRunspaces = ExchangeConfigurationSettings.Instance.PowerShellSettings.MaxRunspaceNumber;

        RunspacePool runspacePool = RunspaceFactory.CreateRunspacePool(1, maxRunspaces, connectionInfo);
        try
        {
            runspacePool.Open();
            return runspacePool;
        }
        catch (Exception ex)
        {
            // A pool that failed to open is disposed here, because the caller only ever receives a
            // pool that opened.
            runspacePool.Dispose();

            var transportException = ex as PSRemotingTransportException;
            if (transportException != null)
            {
                // We are not member of domain and connecting to on-premise exchange server.
                // So we must alter exception message for a more explanations.
                if ((isFromCurrentForest == false) && (transportException.ErrorCode == 5))
                {
                    // Outside the current forest, transport error code 5 is rethrown with a
                    // message naming the FQDN, keeping the original as the inner exception.
                    throw new PSRemotingTransportException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            AdsiStrings.ErrorConnectExchangeServerWinAuthTemplate,
                            serverFqdn
                        ),
                        transportException
                    );
                }
                if (transportException.ErrorCode == -2144108477) // Cannot connect to server.
                {
                    // Trim('\0') removes NUL characters from both ends of the transport message
                    // before it is formatted into the error.
                    throw new PSRemotingTransportException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            AdsiStrings.ErrorConnectToExchangeServerTemplate,
                            serverFqdn,
                            transportException.TransportMessage.Trim('\0')
                        ),
                        transportException
                    );
                }

                // Other transport errors are thrown as the exception that PrepareExceptionMessage
                // returns.
                throw PrepareExceptionMessage(transportException);
            }
            // Non-transport exceptions propagate unchanged and the server loop records them under
            // the server name.
            throw;
        }
    }

    /// <summary>
    /// Resolves executor rules for available Exchange servers, to identify
    /// the exchange servers which supported to be connect by this executor.
    /// </summary>
    /// <returns>The list of supported exchange servers.</returns>
    private List<Exchange.Configuration.ExchangeServer> GetSuitableServers()
    {
        // An empty allow-list means no restriction; otherwise a server is kept only when its FQDN
        // is in the set.
        HashSet<string> allowedServers = ExchangeConfigurationSettings.Instance.PowerShellSettings.AllowedRemoteServers;
        ReadOnlyCollection<Exchange.Configuration.ExchangeServer> availableServers =
            exchangeOrganization.GetServersSortedByAvailability();

        var resultList = new List<Exchange.Configuration.ExchangeServer>(availableServers.Count);
        // The order returned by GetServersSortedByAvailability is kept, and that is the order in
        // which connections are attempted.
        foreach (Exchange.Configuration.ExchangeServer server in availableServers)
        {
            // Check whether this server is allowed to use?
            // List allowedServers is empty when there is no limitations.
            if ((allowedServers.Count > 0) && !allowedServers.Contains(server.Fqdn))
                continue;

            // Check whether the version is suitable?
            // Exchange version and edition both impacts to the list of supported cmdlets.
            if (
                (exchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_VERSION_ANY)
                || (server.Version == exchangeVersion)
            )
            {
                // ADM_EXCHANGE_VERSION_ANY accepts every server; any other value requires the
                // server version to be exactly equal to it.
                resultList.Add(server);
            }
        }
        return resultList;
    }
}
