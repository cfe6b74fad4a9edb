/*
 * Opens a pooled remote PowerShell connection to the Exchange Online endpoint, supplying the
 * pool-creation step of the remote executor base class. It builds WSMan connection info from the
 * account name and password held by the base class, sizes the pool from the configured online
 * maximum, and opens it. Each attempt writes one trace record, whose result is either the success
 * text or the failure message. A failed open disposes the pool, and one specific transport error
 * is rethrown with the server's own transport message as its text.
 */
using System;
using System.Globalization;
using System.Management.Automation;
using System.Management.Automation.Remoting;
using System.Management.Automation.Runspaces;
using System.Net;

using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.Tracing;


namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    class O365ExchangePowerShellCommandExecutor : RemotePowerShellCommandExecutor
    {
        private const string PSConnectionUri = "https://outlook.office365.com/powershell-liveid/";

        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="credential"> account to connect to Office365 </param>
        /// <param name="tracer"> Tracer object for trace operations </param>
        public O365ExchangePowerShellCommandExecutor(NetworkCredential credential, ITracer tracer)
            : base(credential, tracer)
        { 
        }

        #region Protected methods

        /// <summary>
        /// Create a new RunspacePool object on Office 365 Exchange service
        /// </summary>
        /// <returns> returns a new RunspacePool object </returns>
        protected override RunspacePool CreateRunspacePool()
        {
            const AuthenticationMechanism Authentication = AuthenticationMechanism.Basic;

            string credentialName = Credential.UserName;
            int maxRunspaceNumber = ExchangeConfigurationSettings.Instance.PowerShellSettings.Online.MaxRunspaceNumber;

            // The record is created before the try so that both the success path and the catch can
            // fill in its result, and the finally block can then write it once.
            TraceRecord traceRecord = new TraceRecord(
                    String.Format(CultureInfo.InvariantCulture, AdsiStrings.ExchangePSTraceConnectToExchangeOnlineTemplate,
                                                               credentialName,              // param0 - Account name
                                                               maxRunspaceNumber            // param1 - Max Runspace count
                    ));

            try
            {
                PSCredential creds = new PSCredential(Credential.UserName, Password);

                WSManConnectionInfo connectionInfo = new WSManConnectionInfo(
                                                new Uri(PSConnectionUri), "http://schemas.microsoft.com/powershell/Microsoft.Exchange", creds);

                connectionInfo.AuthenticationMechanism = Authentication;
                connectionInfo.MaximumConnectionRedirectionCount = 5;
                connectionInfo.OpenTimeout = RunspaceOpenTimeoutMs;

                // The pool holds from one runspace up to the configured maximum; with a maximum of
                // 3, at most three remote sessions run at once.
                RunspacePool runspacePool = RunspaceFactory.CreateRunspacePool(1, maxRunspaceNumber, connectionInfo); 

                try
                {
                    runspacePool.Open();
               
                    traceRecord.SetResult(AdsiStrings.ExchangePSTraceSucceed);
                    return runspacePool;
                }
                catch (Exception ex)
                {
                    // The pool never reaches the caller when Open fails, so it is disposed here
                    // before any exception leaves the method.
                    runspacePool.Dispose();
                    PSRemotingTransportException rtx = ex as PSRemotingTransportException;
                    // Only this error code is rewrapped; the original exception is kept as the
                    // inner exception.
                    if(rtx != null && rtx.ErrorCode == -2144108477 /*HRESULT=0x80338043*/)
                    {
                        // the real connection error saved in TransportMessage in PSRemotingTransportException
                        // prepare it for view trimming null characters from it
                        var errorMessage = rtx.TransportMessage.Trim('\0');
                        throw new PSRemotingTransportException(
                                    String.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorConnectExchangeOnlineTemplate, errorMessage), 
                                    ex
                                );
                    }

                    // Every other error is rethrown unchanged, which keeps its stack trace.
                    throw;
                }
            } 
            catch(Exception ex)
            {
                // The outer catch also sees the rewrapped exception, so for that case the trace
                // shows the formatted connection message.
                traceRecord.SetResult(ex.Message);
                throw;
            }
            finally
            {
                // Writing in finally emits the record whether Open succeeds or throws.
                Tracer.WriteRecord(traceRecord);
            }
        }

        #endregion
    }
}
