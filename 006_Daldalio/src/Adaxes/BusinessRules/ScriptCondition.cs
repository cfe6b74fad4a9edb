namespace Daldalio.Adaxes.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.Scripting;
    using Daldalio.Adaxes.CommandPipeline;
    using Daldalio.Adaxes.Directory.Serialization;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
    using Daldalio.Adaxes.Interop.PowerShell;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Utils.Security;
    using Daldalio.Adaxes.Utils.ValueReferences;

    /// <summary>
    /// Represents the <b>Run script</b> condition which is executed
    /// by the Adaxes command pipeline.
    /// </summary>
    [Guid("D50A6625-3AC1-4192-A3C9-2D3407A58768")]
    [DirectorySerializable]
    [ComVisible(true)]
    public class ScriptCondition : ConditionBase, IAdmScriptCondition, IAdmCondition, IAdmScriptCondition2, IValueReferenceHolder, IAdmPowerShellEnvironment, IAdmValueReferenceHolder
    {
        private string description;
        private string script;
        private ScriptExecutor? cachedScriptExecutor;
        private ExecuteConditionScriptContext? cachedScriptContext;
        private Guid localDataStorageGuid = Guid.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptCondition"/> class.
        /// </summary>
        public ScriptCondition()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptCondition"/> class
        /// with the specified client context.
        /// </summary>
        /// <param name="clientContext">The client context instance.</param>
        /// <param name="pipelined">Whether the condition is a pipelined entity.</param>
        public ScriptCondition(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Gets or sets the script description, <b>adm-ScriptDescription</b>.
        /// </summary>
        [DirectorySerializableMember("adm-ScriptDescription")]
        public string ScriptDescription
        {
            get => description;
            set => description = value;
        }

        /// <summary>
        /// Gets or sets the script text, <b>adm-ScriptText</b>.
        /// </summary>
        [DirectorySerializableMember("adm-ScriptText")]
        public string Script
        {
            get => script;
            set => script = value;
        }

        /// <summary>
        /// Gets or sets the local data stoage GUID, <b>adm-LocalDataStorageId</b>.
        /// </summary>
        /// <remarks>
        /// This is a non-ADSI property.
        /// </remarks>
        [DirectorySerializableMember("adm-LocalDataStorageId")]
        protected Guid LocalDataStorageGuid
        {
            get => localDataStorageGuid;
            set
            {
                localDataStorageGuid = value;

                // Cached executor and context carry RunAs credentials read from the previous
                // storage, so they are dropped here and the next Test rebuilds them from the new
                // one.
                cachedScriptExecutor = null;
                cachedScriptContext = null;
            }
        }

        /// <summary>
        /// Gets or sets the local data storage identifier.
        /// </summary>
        public string LocalDataStorageId
        {
            // "B" formats as 32 hex digits in hyphenated groups inside braces.
            get => LocalDataStorageGuid.ToString("B");
            // Throws ArgumentNullException on null and FormatException on text that does not parse
            // as a GUID.
            set => LocalDataStorageGuid = new Guid(value);
        }

        /// <summary>
        /// Gets the run as username.
        /// </summary>
        public string RunAsUsername => RunScriptAsHelper.GetRunAsUsername(LocalDataStorageGuid);

        /// <summary>
        /// Whether the PowerShell is installed.
        /// </summary>
        public bool PowerShellInstalled => PowerShellHelper.PowerShellInstalled;

        /// <summary>
        /// Checks whether the specified credentials can be store
        /// in the local data storage as a valid credentials pair.
        /// </summary>
        /// <param name="principalArg">The principal to run script as.</param>
        /// <param name="passwordArg">The password of the principal.</param>
        public void CanRunAs(string principalArg, string passwordArg)
        {
            RunScriptAsHelper.CanRunAs(principalArg, passwordArg);
        }

        /// <summary>
        /// Set in the local data storage the specified credentials.
        /// </summary>
        /// <param name="principalArg">The principal to run script as.</param>
        /// <param name="passwordArg">The password of the principal.</param>
        public void RunAs(string principalArg, string passwordArg)
        {
            // SetRunAs may return a different storage GUID, and assigning through the property
            // also discards cached credentials.
            LocalDataStorageGuid = RunScriptAsHelper.SetRunAs(LocalDataStorageGuid, principalArg, passwordArg);
        }

        /// <summary>
        /// Copies data from the local data storage with the identifier
        /// supplied by this method to another one created for this configlet.
        /// </summary>
        /// <param name="storageId">
        /// The storage unique identifier to copy data from.
        /// </param>
        public void CopyDataFromLocalStorageId(string storageId)
        {
            // Assigning through the property discards the cached executor so the copied
            // credentials take effect on the next Test.
            LocalDataStorageGuid = RunScriptAsHelper.CopyDataFromLocalStorageId(LocalDataStorageGuid, storageId);
        }

        /// <summary>
        /// Returns a string describing what the condition checks unformatted
        /// for the display in the UI.
        /// </summary>
        public override string WhatIsChecked => ConditionNameTemplates.ScriptConditionWhatIsChecked;

        /// <inheritdoc/>
        public override string GetDescription(string objectName) => GetDescriptionImpl(forXml: false);

        /// <inheritdoc/>
        public override string GetDescriptionXml(string objectName) =>
            FormattedMessageXml.BuildDocument(GetDescriptionImpl(forXml: true));

        /// <inheritdoc/>
        public void PingIAdmScriptCondition2()
        {
        }

        /// <summary>
        /// Runs the PowerShell script.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>
        /// True if the processing should be continued; false otherwise.
        /// </returns>
        public override bool Test(ICommand? command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            if (command.TargetObject == null)
            {
                throw new ArgumentException(
                    string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Strings.ErrorTestConditionTargetObjectIsNullTemplate,
                        GetType().FullName));
            }

            // Checked before any executor is built, so a condition without script text fails
            // without touching credential storage.
            if (string.IsNullOrEmpty(Script))
            {
                throw new InvalidOperationException(Strings.ErrorCantExecuteRunScriptNoScriptSpecified);
            }

            // Executor and credentials are resolved once per instance and reused; later credential
            // changes apply only after the cache is cleared.
            if (cachedScriptExecutor == null)
            {
                string? username = null;
                string? password = null;

                // An empty GUID means no stored credentials; the executor keeps its default RunAs.
                if (LocalDataStorageGuid != Guid.Empty)
                {
                    var credentials = RunScriptAsCredentialManager.Instance.GetCredential(LocalDataStorageGuid);
                    // A storage entry with no credential leaves both values null, so the script
                    // runs without alternate credentials instead of failing.
                    if (credentials != null)
                    {
                        username = RunScriptAsHelper.GetRunAsUsername(credentials);
                        password = credentials.Password;
                    }
                }

                cachedScriptExecutor = ScriptExecutor.GetExecutor(ADM_SCRIPTTYPE_ENUM.ADM_SCRIPTTYPE_POWERSHELL);
                // RunAs is replaced only when a username or password was found.
                if (!string.IsNullOrEmpty(username) || !string.IsNullOrEmpty(password))
                {
                    cachedScriptExecutor.RunAs = PrincipalCracker.ToNetworkCredential2(username, password);
                }
            }

            if (cachedScriptContext == null)
            {
                // The context receives the executor's RunAs so both use the same credentials.
                cachedScriptContext = new ExecuteConditionScriptContext(
                    command.TargetObject,
                    command.Action,
                    command.ClientContext,
                    cachedScriptExecutor.RunAs);
            }
            else
            {
                // Reused context gets the current command's object, client context and action so
                // the script never sees a previous target.
                cachedScriptContext.TargetObject = command.TargetObject;
                cachedScriptContext.ClientContext = command.ClientContext;
                cachedScriptContext.Action = command.Action;
            }

            // The context is reused between calls, so a true left by an earlier run would be
            // returned unchanged if this script never sets the flag.
            cachedScriptContext.ConditionIsMet = false;

            // Created per call because it captures this command, routing script log entries to the
            // log of the command being tested.
            EventHandler<ExecutionEventOccurEventArgs> executionEventHandler =
                (source, args) => command.ExecutionLog.Add(args.Entry);

            cachedScriptContext.ExecutionEventOccur += executionEventHandler;
            try
            {
                cachedScriptExecutor.ExecuteScript(
                    Script,
                    ScriptDescription,
                    cachedScriptContext);
            }
            finally
            {
                // Detached in finally, even when the script throws, so the reused context stops
                // writing into this command's execution log.
                cachedScriptContext.ExecutionEventOccur -= executionEventHandler;
            }

            // False unless the script set the flag during this run.
            return cachedScriptContext.ConditionIsMet;
        }

        /// <inheritdoc/>
        public new object Clone()
        {
            var scriptCondition = (ScriptCondition)base.Clone();

            // The base clone shares these references; clearing them keeps clones from sharing one
            // mutable context and its result flag.
            scriptCondition.cachedScriptExecutor = null;
            scriptCondition.cachedScriptContext = null;

            return scriptCondition;
        }

        /// <inheritdoc/>
        protected override string[]? GetInvolvedProperties() => null;

        /// <inheritdoc/>
        public void ResolveContainedValueReferences(
            IAdmTop? targetObject,
            IPropertyValueRetriever? customRetriever,
            out string[]? warnings)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException(nameof(targetObject));
            }

            // Nothing to resolve; warnings are null rather than an empty array.
            if (string.IsNullOrEmpty(Script))
            {
                warnings = null;
                return;
            }

            ValueReferencesHelper valueReferencesHelper = new ValueReferencesHelper(
                Strings.ErrorInvalidReferenceInScriptTemplate,
                Strings.ErrorInvalidReferencesInScriptTemplate,
                Strings.ErrorEmptyScriptAfterResolvingReferencesTemplate);

            AdmObjectResolveValueReferenceContextBuilder builder =
                new AdmObjectResolveValueReferenceContextBuilder((IAdmObject)targetObject);

            var context = builder
                .SetCustomValueRetriever(customRetriever)
                .SetValueFormatter(EscapeValuePropertyValueFormatter.ForPowerShell)
                .BuildResult();

            // The script text is replaced in place, so the unresolved references are gone after
            // this call.
            Script = valueReferencesHelper.ResolveValueReference(Script, context);
            warnings = valueReferencesHelper.Warnings;
        }

        /// <inheritdoc/>
        public void ResolveValueReferences(IAdmTop? targetObjectArg, out string[] warnings) =>
            ResolveContainedValueReferences(targetObjectArg, null, out warnings);

        /// <inheritdoc/>
        public bool PowerShell2Supported => PowerShellHelper.PowerShellv3Supported;

        /// <inheritdoc/>
        public IAdmPowerShellCommands GetPowerShellCommands(string[] modulesArg) =>
            PowerShellEnvironmentCache.GetCommands();

        /// <inheritdoc/>
        public IAdmPowerShellCommandsHelp GetPowerShellCommandsHelp(string[] modulesArg) =>
            PowerShellEnvironmentCache.GetCommandsHelp();

        /// <inheritdoc/>
        public string[] GetModules() => PowerShellEnvironmentCache.GetModules();

        /// <inheritdoc/>
        public void PingIAdmPowerShellEnvironment()
        {
        }

        /// <inheritdoc/>
        public override bool Equals(object? obj)
        {
            // The base comparison runs first; only then are script-specific fields compared.
            if (!base.Equals(obj))
            {
                return false;
            }

            if (obj is not ScriptCondition scriptCondition)
            {
                return false;
            }

            // Ordinal comparison: scripts differing only in case or culture rules are not equal.
            if (!string.Equals(Script, scriptCondition.Script, StringComparison.Ordinal))
            {
                return false;
            }

            if (!string.Equals(ScriptDescription, scriptCondition.ScriptDescription, StringComparison.Ordinal))
            {
                return false;
            }

            if (LocalDataStorageGuid != scriptCondition.LocalDataStorageGuid)
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Combines exactly the fields Equals compares, so equal conditions get equal hash
            // codes.
            return base.GetHashCode()
                ^ (Script != null ? Script.GetHashCode() : 0)
                ^ (ScriptDescription != null ? ScriptDescription.GetHashCode() : 0)
                ^ LocalDataStorageGuid.GetHashCode();
        }

        /// <summary>
        /// Implementation of <see cref="GetDescription(string)"/>/<see cref="GetDescriptionXml(string)"/> for regular and Xml output.
        /// </summary>
        /// <param name="forXml">Used to indicate whether description produced for regular or Xml output.</param>
        /// <returns>Formatted condition description.</returns>
        private string GetDescriptionImpl(bool forXml)
        {
            string scriptName = ScriptDescription;

            // Without a description the generic text is used and no name is inserted.
            if (string.IsNullOrEmpty(scriptName))
            {
                return ConditionNameTemplates.ScriptConditionDescriptionNoScriptName;
            }

            // The name is enclosed differently for XML and plain output.
            scriptName = FormattedMessageUtils.EncloseObjectName(scriptName, forXml);

            return string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                ConditionNameTemplates.ScriptConditionDescriptionTemplate,
                scriptName);
        }
    }
}
