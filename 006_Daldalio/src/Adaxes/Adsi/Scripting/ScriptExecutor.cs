/*
 * Runs a stored script either as an external program command line or as PowerShell text, with
 * GetExecutor choosing the executor from the script type. The program path splits the command line
 * into a file name and arguments. It starts a hidden process with redirected output, optionally
 * under RunAs credentials, and waits up to the configured timeout. It then logs the capped
 * standard output and throws on standard error or timeout. The PowerShell path optionally runs
 * inside Impersonator, wraps the script with session init and cleanup calls, rejects certain
 * Exchange Online cmdlets, and runs it in a new runspace with the context variable and two cmdlets
 * registered. Its per-run state lives in instance fields shared with Abort and the stream handler,
 * and abortSync orders Abort against timeout handling.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using System.Text;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi.Scripting
{
    /// <summary>
    /// Base class for classes that support execution of scripts of various types.
    /// </summary>
    internal abstract class ScriptExecutor
    {
        #region Constants & Static Fields

        /// <summary>
        /// Logon type and provider passed to Impersonator.Instance.RunImpersonated when the
        /// PowerShell executor runs under RunAs.
        /// </summary>
        internal const LOGON32_LOGON ImpersonateUserLogonType = LOGON32_LOGON.LOGON32_LOGON_NEW_CREDENTIALS;
        internal const LOGON32_PROVIDER ImpersonateUserLogonProvider = LOGON32_PROVIDER.LOGON32_PROVIDER_WINNT50;
        /// <summary>
        /// Cap in characters for kept script output; both executors append the truncation notice
        /// once output reaches this length.
        /// </summary>
        internal const int MaxOutputTextLen = 1024;

        #endregion Constants & Static Fields

        #region Fields

        /// <summary>
        /// Credentials to run under; null means the script runs with the current process identity
        /// and no impersonation.
        /// </summary>
        System.Net.NetworkCredential runAs;

        #endregion Fields

        #region Properties

        public System.Net.NetworkCredential RunAs
        {
            internal get { return runAs; }
            set { runAs = value; }
        }

        /// <summary>
        /// Read from the configuration cache and cast to int on every access, so each wait and each
        /// timeout message fetches the parameter again.
        /// </summary>
        private static int MaxExecutionTimeMs => (int)ConfigurationParameterCache.Instance.GetParameter("Adsi.ScriptExecutionTimeout");

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns a new executor on each call, so per-run instance state is not shared between
        /// executors; any script type other than program or PowerShell throws
        /// InvalidOperationException.
        /// </summary>
        public static ScriptExecutor GetExecutor(ADM_SCRIPTTYPE_ENUM scriptType)
        {
            switch (scriptType)
            {
                case ADM_SCRIPTTYPE_ENUM.ADM_SCRIPTTYPE_PROGRAM:
                    return new ExternalProgramExecutor();
                case ADM_SCRIPTTYPE_ENUM.ADM_SCRIPTTYPE_POWERSHELL:
                    return new PowerShellScriptExecutor();
                default:
                    throw new InvalidOperationException(Strings.ErrorCantExecuteRunScriptActionUnknownScriptType);
            }
        }

        public abstract void ExecuteScript(string script, string scriptName, ExecuteScriptContextBase context);

        /// <summary>
        /// The program executor throws NotSupportedException here; the PowerShell executor stops
        /// its current pipeline.
        /// </summary>
        public abstract void Abort();

        #endregion Methods

        #region ExternalProgramExecutor Class

        /// <summary>
        /// Treats the script text as a command line and runs it as a hidden child process, with no
        /// way to abort it besides the timeout.
        /// </summary>
        internal class ExternalProgramExecutor : ScriptExecutor
        {
            #region ScriptExecutor Members

            public override void ExecuteScript(string script, string scriptName, ExecuteScriptContextBase context)
            {
                // For example, "C:\My App\x.exe" -v in quotes yields the file C:\My App\x.exe and
                // the arguments -v.
                SplitProgramCommandLine(script, out var programFileName, out var args);

                // UseShellExecute must be false for output redirection and for UserName and
                // Password to be honoured by Process.Start.
                var startInfo = new ProcessStartInfo(programFileName, args)
                {
                    CreateNoWindow = true,
                    ErrorDialog = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    LoadUserProfile = false,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                };

                string errorOutput;
                // The SecureString is disposed only after the process has been started, waited on
                // and closed, because startInfo refers to it throughout.
                using (var password = new SecureString())
                {
                    if (RunAs != null)
                    {
                        startInfo.UserName = RunAs.UserName;
                        startInfo.Domain = RunAs.Domain;
                        var userPassword = RunAs.Password;
                        // The password is copied one character at a time because
                        // ProcessStartInfo.Password takes a SecureString and not a string.
                        for (var i = 0; i < userPassword.Length; i++)
                        {
                            var character = userPassword[i];
                            password.AppendChar(character);
                        }

                        startInfo.Password = password;
                        // When another user is given, the working directory is set to the system
                        // folder rather than left as the current directory.
                        startInfo.WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.System);
                    }

                    using (var process = new Process())
                    {
                        process.StartInfo = startInfo;

                        process.Start();

                        // Both pipes are drained while the program runs, so a full pipe buffer
                        // cannot block it.
                        var outputTask = process.StandardOutput.ReadToEndAsync();
                        var errorTask = process.StandardError.ReadToEndAsync();
                        
                        // WaitForExit returns false when the configured timeout expires; the
                        // process is then killed, and the output reads started above are awaited
                        // afterwards.
                        var isFinishedSuccessfully = process.WaitForExit(MaxExecutionTimeMs);
                        if(!isFinishedSuccessfully)
                        {
                            process.Kill();                       
                        }


                        // Only the first MaxOutputTextLen (1024) characters of standard output are
                        // kept. Exactly 1024 characters kept is treated as truncated, even if the
                        // output was exactly that long.
                        var fullOutput = outputTask.GetAwaiter().GetResult();
                        // Example: 3000 characters of output give readCharacters 1024 and the
                        // notice is appended; 10 characters are kept unchanged.
                        var readCharacters = Math.Min(fullOutput.Length, MaxOutputTextLen);
                        var output = fullOutput.Substring(0, readCharacters);
                        if (readCharacters >= MaxOutputTextLen)
                        {
                            output += "\n" + Strings.ScriptExecutorOutputTrancated;
                        }


                        int logMessageId;
                        object[] logMessageParams;
                        var scriptNameFormatted = FormattedMessageUtils.EncloseObjectName(scriptName, false);
                        // Empty output selects a log message carrying only the script name;
                        // otherwise the capped output is passed as a second parameter.
                        if (string.IsNullOrEmpty(output))
                        {
                            logMessageId = 2110;
                            logMessageParams = new object[] { scriptNameFormatted };
                        }
                        else
                        {
                            logMessageId = 2109;
                            logMessageParams = new object[] { scriptNameFormatted, output };
                        }

                        // Standard error is read alongside standard output with no length cap.
                        errorOutput = errorTask.GetAwaiter().GetResult().TrimEnd('\r', '\n');

                        // Additional log info combines trimmed standard error and, on timeout, the
                        // termination message on a new line; it is passed as null when both are
                        // absent.
                        var extErr = new StringBuilder();
                        if(!string.IsNullOrEmpty(errorOutput))
                        {
                            extErr.Append(errorOutput);
                        }

                        var timeoutReason = string.Empty;
                        if (!isFinishedSuccessfully)
                        {
                            timeoutReason = string.Format(CultureInfo.CurrentCulture, Strings.ExtProgramExecutionTookLongerAndTerminatedTemplate, MaxExecutionTimeMs);
                            if (extErr.Length > 0) extErr.AppendLine();
                            extErr.Append(timeoutReason);
                        }

                        // The log entry is written before any exception is thrown, so output and
                        // errors are recorded even when the call then fails.
                        Logger.Log(logMessageId, logMessageParams, new LogMessageOptions { AdditionalInfo = extErr.Length == 0 ? null : extErr });

                        // Any standard error text fails the run, and it takes priority over a
                        // timeout; the process exit code is not read.
                        if (!string.IsNullOrEmpty(errorOutput))
                        {
                            throw new InvalidOperationException(errorOutput);
                        }

                        // Reached only with empty standard error; the process is closed before a
                        // timeout is reported.
                        process.Close();

                        if (!string.IsNullOrEmpty(timeoutReason))
                        {
                            throw new InvalidOperationException(timeoutReason);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(errorOutput))
                {
                    throw new DirectoryComException(errorOutput, unchecked((int)0x80004005));
                }
            }

            /// <summary>
            /// A running program cannot be stopped from outside; only the configured timeout ends
            /// it.
            /// </summary>
            public override void Abort()
            {
                throw new NotSupportedException();
            }

            #endregion ScriptExecutor Members

            #region Methods

            /// <summary>
            /// Splits a command line at the closing quote when it starts with a double quote, or
            /// otherwise at the first space. Both outputs start empty, so an empty or
            /// whitespace-only script yields an empty file name and empty arguments.
            /// </summary>
            internal static void SplitProgramCommandLine(string script, out string fileName, out string args)
            {
                fileName = string.Empty;
                args = string.Empty;
                var scriptLocal = script.Trim();
                if (string.IsNullOrEmpty(scriptLocal))
                {
                    return;
                }

                bool isQuoted;
                char endSymbol;
                if (scriptLocal[0] == '"')
                {
                    isQuoted = true;
                    endSymbol = '"';
                }
                else
                {
                    isQuoted = false;
                    endSymbol = ' ';
                }

                // The search starts at index 1 so an opening quote is not found as its own
                // terminator. For notepad.exe a.txt, endPos is 11, giving the file notepad.exe and
                // the arguments a.txt.
                var endPos = scriptLocal.IndexOf(endSymbol, 1);
                if (endPos == -1)
                {
                    // With no terminator the whole trimmed command line is the file name.
                    fileName = scriptLocal;
                    args = string.Empty;
                }
                else
                {
                    if (isQuoted)
                    {
                        // The substring keeps both quotes and Trim removes them; everything after
                        // the closing quote becomes the arguments, even with no space before it.
                        fileName = scriptLocal.Substring(0, endPos + 1).Trim('\"');
                        args = scriptLocal.Substring(endPos + 1);
                    }
                    else
                    {
                        // Arguments start at endPos + 1, so the separating space itself is
                        // dropped.
                        fileName = scriptLocal.Substring(0, endPos);
                        args = scriptLocal.Substring(endPos + 1);
                    }
                }

                // Only spaces are trimmed here, so a command with an opening quote and no closing
                // quote keeps that leading quote in the file name.
                fileName = fileName.Trim(' ');
                args = args.Trim(' ');
            }

            #endregion Methods
        }

        #endregion ExternalProgramExecutor Class

        #region PowerShellScriptExecutor Class

        /// <summary>
        /// Runs PowerShell text in a fresh runspace per call; its fields hold the state of the run
        /// in progress and are read by Abort and by the stream handler on pipeline threads.
        /// </summary>
        private class PowerShellScriptExecutor : ScriptExecutor
        {
            #region Fields

            /// <summary>
            /// Pipeline of the current run, published under abortSync after BeginInvoke. It is not
            /// cleared afterwards, so a later Abort reaches a disposed instance and the resulting
            /// ObjectDisposedException is swallowed.
            /// </summary>
            private System.Management.Automation.PowerShell psAbort;
            /// <summary>
            /// Message text collected by the stream handler and recreated for each run; while it is
            /// null the handler ignores records.
            /// </summary>
            private StringBuilder outputs;
            /// <summary>
            /// Context of the call in progress; it is set at the start of ExecuteScript, cleared in
            /// finally, and also exposed to the script as a session variable.
            /// </summary>
            private ExecuteScriptContextBase currentContext;
            private readonly object abortSync = new object();

            #endregion Fields

            #region ScriptExecutor Members

            /// <summary>
            /// With RunAs set, both wrapping and execution happen inside the delegate given to
            /// Impersonator.Instance.RunImpersonated, using the logon type and provider constants.
            /// </summary>
            public override void ExecuteScript(string script, string scriptName, ExecuteScriptContextBase context)
            {
                currentContext = context;
                try
                {
                    if (RunAs == null)
                    {
                        var scriptWrapper = WrapScriptWithSession(script, context.ContextVariableName);
                        ExecuteScriptImpl(scriptWrapper, scriptName);
                    }
                    else
                    {
                        Impersonator.Instance.RunImpersonated(RunAs, ImpersonateUserLogonType, ImpersonateUserLogonProvider,
                            false,
                            () =>
                            {
                                var scriptWrapper = WrapScriptWithSession(script, context.ContextVariableName);
                                ExecuteScriptImpl(scriptWrapper, scriptName);
                            });
                    }
                }
                finally
                {
                    currentContext = null;
                }
            }

            /// <summary>
            /// Throws if no run has published its pipeline yet. An Abort during the wait stops the
            /// pipeline, while after the wait it blocks until ExecuteScriptImpl releases the same
            /// lock.
            /// </summary>
            public override void Abort()
            {
                lock (abortSync)
                {
                    if (psAbort == null)
                    {
                        throw new InvalidPowerShellStateException(Strings.ErrorCannotAbortScriptNotStarted);
                    }
                    try
                    {
                        psAbort.Stop();
                    }
                    catch (ObjectDisposedException)
                    {
                        //ignore if script has already been executed
                    }
                }
            }

            #endregion ScriptExecutor Members

            #region Methods

            /// <summary>
            /// For the variable name Context, this builds $Context.InitScriptSession() and
            /// $Context.CleanupScriptSession(), which run before and after the user script in the
            /// same pipeline.
            /// </summary>
            private static ScriptWrapper WrapScriptWithSession(string script, string contextVarName)
            {
                var initScript = string.Format(CultureInfo.InvariantCulture, "${0}.InitScriptSession()", contextVarName);
                var cleanupScript = string.Format(CultureInfo.InvariantCulture, "${0}.CleanupScriptSession()", contextVarName);
                return new ScriptWrapper(script, initScript, cleanupScript);
            }

            /// <summary>
            /// Handles DataAdded for the error, verbose, warning and debug collections, picking the
            /// log level from the sender's element type. Each message goes both to the context log
            /// and to the output buffer; error records without an exception are skipped entirely.
            /// </summary>
            private void DataStreams_DataAdded(object sender, DataAddedEventArgs args)
            {
                if (outputs == null) return;
                string message;

                var errors = sender as PSDataCollection<ErrorRecord>;
                if (errors != null)
                {
                    // args.Index is the position of the record just added to the sender
                    // collection.
                    var errorRecord = errors[args.Index];
                    var exception = errorRecord.Exception;
                    if (exception != null)
                    {
                        if (string.IsNullOrEmpty(errorRecord.ScriptStackTrace))
                        {
                            message = exception.Message;
                        }
                        else
                        {
                            message = string.Format(CultureInfo.CurrentCulture, Strings.PowerShellScriptErrorWithStackTraceTemplate, exception.Message, errorRecord.ScriptStackTrace);
                        }
                        // Approval-required errors become a warning execution log entry instead of
                        // an error message, and ExecuteScriptImpl also skips them when deciding
                        // whether to throw.
                        if (PowerShellHelper.IsApprovalRequiredException(exception))
                        {
                            var message_LogEntry = new AdmExecutionLogEntry(unchecked((int)0x8000000A), MessageType.Warning, message, null);
                            currentContext.AddExecutionLogEntry(message_LogEntry);
                        }
                        else
                        {
                            currentContext.LogMessage(message, ExecuteScriptLogMessageType.Error);
                        }
                        AppendOutputMessage(message);
                    }
                    return;
                }

                var verboses = sender as PSDataCollection<VerboseRecord>;
                if (verboses != null)
                {
                    message = verboses[args.Index].Message;
                    currentContext.LogMessage(message, ExecuteScriptLogMessageType.Information);
                    AppendOutputMessage(message);
                    return;
                }

                var warnings = sender as PSDataCollection<WarningRecord>;
                if (warnings != null)
                {
                    message = warnings[args.Index].Message;
                    currentContext.LogMessage(message, ExecuteScriptLogMessageType.Warning);
                    AppendOutputMessage(message);
                    return;
                }

                // Debug records are logged at Information level, the same as verbose records.
                var debugs = sender as PSDataCollection<DebugRecord>;
                if (debugs != null)
                {
                    message = debugs[args.Index].Message;
                    currentContext.LogMessage(message, ExecuteScriptLogMessageType.Information);
                    AppendOutputMessage(message);
                    return;
                }
            }

            /// <summary>
            /// Length is checked before appending, so the buffer can pass the cap once. At 1000
            /// characters, a 200-character message is appended whole plus a line break, and later
            /// messages are then dropped.
            /// </summary>
            private void AppendOutputMessage(string message)
            {
                if (outputs.Length >= MaxOutputTextLen)
                {
                    return;
                }

                outputs.AppendLine(message);
            }

            /// <summary>
            /// Builds a default session state with modules from the installer directory, the
            /// context variable and two criteria cmdlets, then checks the script for denied
            /// cmdlets. It runs the before-script, context init scripts, user script and
            /// after-script as one asynchronous pipeline with a timeout.
            /// </summary>
            private void ExecuteScriptImpl(ScriptWrapper scriptWrapper, string scriptName)
            {
                var initSessionState = InitialSessionState.CreateDefault();
                initSessionState.ImportPSModulesFromPath(PSModuleInstaller.Instance.ModulesDirPath);

                // An empty or missing context variable name falls back to Context, the same name
                // used for the denied-cmdlet check below.
                var contextVarName = string.Empty;
                var context = currentContext;
                if (context != null)
                {
                    contextVarName = context.ContextVariableName;
                }
                if (string.IsNullOrEmpty(contextVarName))
                {
                    contextVarName = "Context";
                }
                var contextVar = new SessionStateVariableEntry(contextVarName, currentContext, null);
                initSessionState.Variables.Add(contextVar);

                var newAdmCriteriaCmd = new SessionStateCmdletEntry("New-AdmCriteria", typeof(NewAdmCriteriaCommand), null);
                initSessionState.Commands.Add(newAdmCriteriaCmd);

                var newAdmCriteriaParserCmd = new SessionStateCmdletEntry("New-AdmCriteriaParser", typeof(NewAdmCriteriaParserCommand), null);
                initSessionState.Commands.Add(newAdmCriteriaParserCmd);

                // Runs before the runspace is created, so a denied cmdlet fails the call before
                // any script executes.
                EnsureScriptCanBeExecuted(scriptWrapper.Script, contextVarName);

                using (var ps = System.Management.Automation.PowerShell.Create(initSessionState))
                {
                    if (!string.IsNullOrEmpty(scriptWrapper.BeforeScript))
                    {
                        ps.AddScript(scriptWrapper.BeforeScript);
                    }

                    // Context-supplied scripts are added after the session init call and before
                    // the user script.
                    context.AddInitScripts(ps);

                    // Removes U+FEFF byte order mark characters from both ends of the script text.
                    var scriptLocal = scriptWrapper.Script.Trim('\uFEFF');
                    ps.AddScript(scriptLocal);

                    if (!string.IsNullOrEmpty(scriptWrapper.AfterScript))
                    {
                        ps.AddScript(scriptWrapper.AfterScript);
                    }

                    // The buffer and handlers are set up before BeginInvoke, so records produced
                    // at the very start of the run are captured.
                    outputs = new StringBuilder();
                    var psStreams = ps.Streams;
                    psStreams.Error.DataAdded += DataStreams_DataAdded;
                    psStreams.Verbose.DataAdded += DataStreams_DataAdded;
                    psStreams.Warning.DataAdded += DataStreams_DataAdded;
                    psStreams.Debug.DataAdded += DataStreams_DataAdded;

                    // BeginInvoke returns at once; the pipeline is published for Abort only after
                    // it has been started.
                    var ar = ps.BeginInvoke();

                    lock (abortSync)
                    {
                        psAbort = ps;
                    }

                    // WaitOne returns false when the configured timeout expires before the
                    // pipeline completes.
                    var isFinishedSuccessfully = ar.AsyncWaitHandle.WaitOne(MaxExecutionTimeMs, true);

                    lock (abortSync)
                    {
                        // On timeout the pipeline is stopped, and EndInvoke below then surfaces
                        // the stop as an exception that is caught with the others.
                        if (!isFinishedSuccessfully)
                        {
                            ps.Stop();
                        }

                        Exception error = null;
                        try
                        {
                            // Cleanup and post-execution tasks run in finally, so they happen
                            // whether the script succeeded, failed or was stopped.
                            try
                            {
                                ps.EndInvoke(ar);
                            }
                            finally
                            {
                                context.CleanupScriptSession();
                                context.PerformPostExecutionTasks();
                            }
                        }
                        catch (RuntimeException exception)
                        {
                            // A RuntimeException is replaced by its inner exception when it has
                            // one, so the caller sees the underlying error.
                            if (exception.InnerException != null)
                            {
                                error = exception.InnerException;
                            }
                            else
                            {
                                error = exception;
                            }
                        }
                        catch (Exception exception)
                        {
                            error = exception;
                        }

                        // Output is logged once after the run, with the truncation notice if the
                        // cap was reached and the timeout message as additional info. With no
                        // output, a timeout alone is logged with the limit.
                        if (outputs.Length > 0)
                        {
                            if (outputs.Length >= MaxOutputTextLen)
                            {
                                outputs.Append('\n');
                                outputs.Append(Strings.ScriptExecutorOutputTrancated);
                            }

                            var executedScriptNameFormatted = FormattedMessageUtils.EncloseObjectName(scriptName, false);
                            var timeoutReason = default(StringBuilder);
                            if (!isFinishedSuccessfully)
                            {
                                timeoutReason = new StringBuilder(string.Format(CultureInfo.CurrentCulture, Strings.PsScriptExecutionTookLongerAndTerminatedTemplate, MaxExecutionTimeMs));
                            }
                            Logger.Log(2111, new object[] { executedScriptNameFormatted, outputs }, new LogMessageOptions { AdditionalInfo = timeoutReason });
                        }
                        else if (!isFinishedSuccessfully)
                        {
                            Logger.Log(2112, FormattedMessageUtils.EncloseObjectName(scriptName, false), MaxExecutionTimeMs, null);
                        }


                        // A pipeline failure is thrown after logging and takes priority over error
                        // records.
                        if (error != null)
                        {
                            throw error;
                        }

                        // Otherwise, the first error record with a non-approval exception is
                        // thrown wrapped and marked DoNotAddToExecutionLog, because the stream
                        // handler has already logged it.
                        if (psStreams.Error.Count > 0)
                        {
                            foreach (var errorRecord in psStreams.Error)
                            {
                                if (errorRecord.Exception != null && !PowerShellHelper.IsApprovalRequiredException(errorRecord.Exception))
                                {
                                    throw new ExecuteActionWrapperException(ExecuteActionWrapperExceptionOptions.DoNotAddToExecutionLog, errorRecord.Exception);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Rejects scripts that call Connect-ExchangeOnline, Connect-IPPSSession or
            /// Disconnect-ExchangeOnline as commands, throwing UnwillingToPerformException with a
            /// message from the matching entry.
            /// </summary>
            private void EnsureScriptCanBeExecuted(string script, string contextVariableName)
            {
                // For the variable Context this yields
                // $Context.CloudServices.ConnectExchangeOnline, which the connect messages format
                // together with the cmdlet name.
                var connectExchangeOnlineContextMethodName = "$" + contextVariableName + ".CloudServices.ConnectExchangeOnline";

                var deniedCmdlets = new[]
                {
                    new DeniedCmdletInfo("Connect-ExchangeOnline", () =>
                    {
                        var disallowedMethod = connectExchangeOnlineContextMethodName + "()";
                        return string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorConnectExchangeOnlineNotAllowedTemplate, disallowedMethod, "Connect-ExchangeOnline");
                    }),
                    new DeniedCmdletInfo("Connect-IPPSSession", () =>
                    {
                        var disallowedMethod = connectExchangeOnlineContextMethodName + "(\"IPPSSession\")";
                        return string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorConnectExchangeOnlineNotAllowedTemplate, disallowedMethod, "Connect-IPPSSession");
                    }),
                    new DeniedCmdletInfo("Disconnect-ExchangeOnline", () =>
                    {
                        return AdsiStrings.ErrorDisconnectExchangeOnline;
                    })
                };

                System.Management.Automation.Language.ScriptBlockAst ast = null;

                foreach (var deniedCmdletInfo in deniedCmdlets)
                {
                    // A case-insensitive substring test gates parsing, and the AST is parsed at
                    // most once and reused for later names. A name that appears only in a comment
                    // or a string argument passes this test but fails the command search.
                    if (script.IndexOf(deniedCmdletInfo.Name, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        if (ast == null)
                        {
                            // Parse errors and tokens are discarded; the search runs on whatever
                            // AST the parser produced.
                            ast = System.Management.Automation.Language.Parser.ParseInput(script, out _, out _);
                        }

                        // The search includes nested script blocks and matches command names
                        // exactly, ignoring case; a command whose name is computed at run time
                        // yields a null name and never matches.
                        var matchingAst = ast.Find(child =>
                        {
                            if (child is not System.Management.Automation.Language.CommandAst commandAst)
                            {
                                return false;
                            }

                            var commandName = commandAst.GetCommandName();
                            return StringComparer.OrdinalIgnoreCase.Equals(commandName, deniedCmdletInfo.Name);
                        }, true);

                        if (matchingAst != null)
                        {
                            // The message provider is invoked only here, so the message is
                            // formatted only for a matched cmdlet.
                            throw new UnwillingToPerformException(deniedCmdletInfo.MessageProvider());
                        }
                    }
                }
            }

            #endregion Methods
        }

        #region ScriptWrapper Class

        /// <summary>
        /// Immutable holder of the user script and the text run before and after it;
        /// ExecuteScriptImpl skips an empty before-script or after-script.
        /// </summary>
        private class ScriptWrapper
        {
            #region Fields

            private readonly string script;
            private readonly string beforeScript;
            private readonly string afterScript;

            #endregion Fields

            #region Constructors

            public ScriptWrapper(string script, string beforeScript, string afterScript)
            {
                this.script = script;
                this.beforeScript = beforeScript;
                this.afterScript = afterScript;
            }

            #endregion Constructors

            #region Properties

            public string Script
            {
                get { return script; }
            }

            public string BeforeScript
            {
                get { return beforeScript; }
            }

            public string AfterScript
            {
                get { return afterScript; }
            }

            #endregion Properties
        }

        #endregion ScriptWrapper Class

        /// <summary>
        /// Pairs a cmdlet name with a deferred message builder, so the localized message is built
        /// only when that cmdlet is found.
        /// </summary>
        private readonly struct DeniedCmdletInfo
        {
            private readonly string name;
            private readonly Func<string> messageProvider;

            public DeniedCmdletInfo(string name, Func<string> messageProvider)
            {
                this.name = name;
                this.messageProvider = messageProvider;
            }

            public string Name => name;

            public Func<string> MessageProvider => messageProvider;
        }

        #endregion PowerShellScriptExecutor Class
    }
}
