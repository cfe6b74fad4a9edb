/*
 * Bridges PowerShell's PSCmdlet to the IBaseCommand family of interfaces, so that executor classes
 * can write output, prompt, resolve variables and read common parameters without depending on
 * PSCmdlet. Each concrete cmdlet supplies a CommandExecutor through CreateExecutor. That executor
 * is built in BeginProcessing, and each runtime stage is forwarded to it. Exceptions from
 * BeginProcessing and EndProcessing stop the pipeline with a terminating error. Exceptions from
 * ProcessRecord are written as non-terminating errors, so later records are still processed.
 * Parameter values are kept in a private dictionary keyed by parameter name through GetParameter
 * and SetParameter.
 */
namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Security;

    using Daldalio.Adaxes.PowerShellModule.Core;
    using Daldalio.Adaxes.PowerShellModule.Resources;
    using Daldalio.Adaxes.PowerShellModule.Utils;

    public abstract class BaseCommand : PSCmdlet, IBaseCommand
    {
        /// <summary>
        /// Assigned in BeginProcessing. ProcessRecord and EndProcessing dereference it, so they
        /// depend on BeginProcessing having run first.
        /// </summary>
        private CommandExecutor executor;

        /// <summary>
        /// Creates new command executor.
        /// </summary>
        /// <returns>New command execution object.</returns>
        protected abstract CommandExecutor CreateExecutor();

        #region IPowerShellObject members

        ISessionState IPowerShellObject.SessionState
        {
            // A new wrapper is built on every read, so callers should not rely on getting the same
            // instance twice.
            get { return new SessionStateWrapper(SessionState); }
        }

        bool IPowerShellObject.Stopping
        {
            get { return Stopping; }
        }

        bool IPowerShellObject.ShouldContinue(string query, string caption)
        {
            return ShouldContinue(query, caption);
        }

        bool IPowerShellObject.ShouldContinue(string query, string caption, ref bool yesToAll, bool noToAll)
        {
            // noToAll is passed by reference to PSCmdlet, but this interface method takes it by
            // value, so a change PSCmdlet makes to it does not reach the caller. Only yesToAll
            // flows back.
            return ShouldContinue(query, caption, ref yesToAll, ref noToAll);
        }

        bool IPowerShellObject.ShouldProcess(string target, string action)
        {
            return ShouldProcess(target, action);
        }

        bool IPowerShellObject.ShouldProcess(string verboseDescription, string verboseWarning, string caption)
        {
            return ShouldProcess(verboseDescription, verboseWarning, caption);
        }

        void IPowerShellObject.ThrowTerminatingError(ErrorRecord errorRecord)
        {
            ThrowTerminatingError(errorRecord);
        }

        void IPowerShellObject.WriteDebug(string text)
        {
            WriteDebug(text);
        }

        void IPowerShellObject.WriteError(ErrorRecord errorRecord)
        {
            WriteError(errorRecord);
        }

        void IPowerShellObject.WriteProgress(ProgressRecord progressRecord)
        {
            WriteProgress(progressRecord);
        }

        void IPowerShellObject.WriteVerbose(string text)
        {
            WriteVerbose(text);
        }

        void IPowerShellObject.WriteWarning(string text)
        {
            WriteWarning(text);
        }

        #endregion

        #region IPowerShellVariableResolver members

        /// <summary>
        /// Finds variable in current command execution context.
        /// </summary>
        /// <param name="name">Variable name.</param>
        /// <returns>Variable value or <see langword="null"/> if variable was not found.</returns>
        object IPowerShellVariableResolver.GetVariableValue(string name)
        {
            return GetVariableValue(name);
        }

        #endregion

        #region IPowerShellCommand members

        void IPowerShellCommand.WriteObject(object sendToPipeline, bool enumerateCollection)
        {
            WriteObject(sendToPipeline, enumerateCollection);
        }

        void IPowerShellCommand.WriteHost(object outputObject)
        {
            // The object is passed as $args[0] to a Write-Host script, not placed into the script
            // text. Output goes to the host, not to the pipeline.
            InvokeCommand.InvokeScript("Write-Host $args[0]", false, PipelineResultTypes.Output, null, new object[] { outputObject });
        }

        SecureString IPowerShellCommand.ReadHostPassword()
        {
            // This prompts the user through Read-Host. An empty result yields null, and a first
            // result whose base object is not a SecureString also yields null through the as cast.
            Collection<PSObject> result = InvokeCommand.InvokeScript("Read-Host -AsSecureString");

            if (result.Count == 0)
            {
                return null;
            }

            return result[0].BaseObject as SecureString;
        }

        #endregion

        #region IBaseCommand members

        string IBaseCommand.Server
        {
            get { return Server; }
        }

        PSCredential IBaseCommand.Credential
        {
            get { return Credential; }
        }

        string IBaseCommand.AdaxesService
        {
            get { return AdaxesService; }
        }

        #endregion

        #region Commands flow implementation

        /// <summary>
        /// Performs initialization of cmdlet's one-time processing.
        /// </summary>
        /// <remarks>Called by the Windows PowerShell runtime one time before the pipeline input is processed.</remarks>
        protected override void BeginProcessing()
        {
            // The executor is created once per pipeline run, and every later stage in this run
            // reuses this same instance.
            executor = CreateExecutor();

            try
            {
                executor.BeginProcessing();
            }
            catch (Exception ex)
            {
                // The error is tagged with the concrete cmdlet type and the stage name.
                // ThrowTerminatingError then stops the whole pipeline.
                ErrorRecord errorRecord = ErrorRecordBuilder.Build(ex, GetType(), "BeginProcessing");
                ThrowTerminatingError(errorRecord);
            }
        }

        /// <summary>
        /// Record-by-record processing functionality for the cmdlet.
        /// </summary>
        /// <remarks>Called by the Windows PowerShell runtime for each input object.</remarks>
        protected override void ProcessRecord()
        {
            try
            {
                executor.ProcessRecord();
            }
            catch (Exception ex)
            {
                // This error is non-terminating, unlike the ones in the other two stages, so one
                // failing input does not stop the inputs after it.
                ErrorRecord errorRecord = ErrorRecordBuilder.Build(ex, GetType(), "ProcessRecord");
                WriteError(errorRecord);
            }
        }

        /// <summary>
        /// Performs cleanup after cmdlet's main processing. 
        /// </summary>
        /// <remarks>Called by the Windows PowerShell runtime after all other record processing has ended.</remarks>
        protected override void EndProcessing()
        {
            try
            {
                executor.EndProcessing();
            }
            catch (Exception ex)
            {
                // As in BeginProcessing, a failure here becomes a terminating error.
                ErrorRecord errorRecord = ErrorRecordBuilder.Build(ex, GetType(), "EndProcessing");
                ThrowTerminatingError(errorRecord);
            }
        }

        #endregion

        #region Common parameters

        [Parameter]
        public string AdaxesService
        {
            // When the parameter was never set, this returns null.
            get { return GetParameter("AdaxesService", (string)null); }
            set { SetParameter("AdaxesService", value); }
        }

        [Parameter]
        [Credential]
        public PSCredential Credential
        {
            // When the parameter was not given, this returns PSCredential.Empty rather than null.
            get { return GetParameter("Credential", PSCredential.Empty); }
            set { SetParameter("Credential", value); }
        }
        
        [Parameter]
        [ValidateNotNullOrEmpty]
        public string Server
        {
            // ValidateNotNullOrEmpty only checks values that are bound. When the parameter is
            // unset, this getter still returns null, which the executor treats as having no
            // explicit server.
            get { return GetParameter("Server", (string)null); }
            set { SetParameter("Server", value); }
        }

        /// <summary>
        /// The stored value is cast directly to T. A value of another type therefore throws
        /// InvalidCastException rather than falling back to defaultValue. A null propertyName
        /// throws ArgumentNullException.
        /// </summary>
        protected T GetParameter<T>(string propertyName, T defaultValue)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            object value;

            if (parameters.TryGetValue(propertyName, out value))
            {
                return (T)value;
            }

            return defaultValue;
        }

        /// <summary>
        /// The value replaces any earlier value under the same name. Storing null still counts as
        /// set, so GetParameter then returns null instead of its default.
        /// </summary>
        protected void SetParameter<T>(string propertyName, T value)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            parameters[propertyName] = value;
        }

        /// <summary>
        /// Checks a hashtable parameter and throws ArgumentException, naming parameterName, on the
        /// first rule it breaks. Each key must be exactly of type string, so an integer key fails.
        /// Values that are not object arrays are not inspected.
        /// </summary>
        protected internal static void ValidateParameter(Hashtable parameter, string parameterName)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(parameterName);
            }

            foreach (object key in parameter.Keys)
            {
                if (key.GetType() != typeof(string))
                {
                    throw new ArgumentException(
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorArgHasKeyInvalidTypeTemplate, key.GetType()),
                        parameterName);
                }

                object value = parameter[key];

                // An object[] value must be non-empty, and every item must have exactly the
                // runtime type of the first item. For example, @(1, 2) passes, @() fails, and @(1,
                // "x") fails. Derived and base types count as a mismatch.
                if (value.GetType() == typeof(object[]))
                {
                    object[] array = (object[])value;

                    if (array.Length == 0)
                    {
                        throw new ArgumentException(
                            string.Format(CultureInfo.CurrentCulture, Strings.ErrorParameterCantAcceptEmptyCollectionTemplate, parameterName),
                            parameterName);
                    }

                    Type type = array[0].GetType();

                    foreach (object o in array)
                    {
                        if (o.GetType() != type)
                        {
                            throw new ArgumentException(
                                string.Format(CultureInfo.CurrentCulture, Strings.ErrorTypeCollectionItemMismatchTemplate, parameterName),
                                parameterName);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// The ordinal comparer makes names case-sensitive, so "Server" and "server" would be
        /// separate entries. The accessors in this class use fixed spellings.
        /// </summary>
        private readonly IDictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.Ordinal);
    }
}
