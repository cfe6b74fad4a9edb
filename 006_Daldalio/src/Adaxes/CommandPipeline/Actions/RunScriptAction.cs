/*
 * Defines a pipeline action that runs a script or program against a target object, holding the
 * script type, text and description, optional run-as credentials, and an optional context action.
 * Run-as credentials are kept in local data storage identified by LocalDataStorageGuid; the XML
 * form carries them as protected username and password elements, and they are re-stored through
 * RunAs once reading completes. Execute records the command ID and, when no context action is set,
 * borrows the action of the command's parent in the queue. It then runs the target, and
 * ExecuteAction passes script, credentials, command ID and context action to the target's
 * RunScript. Before running, ResolveContainedValueReferences replaces value references in the
 * script text with PowerShell-escaped values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Scripting;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.PowerShell;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    [DirectorySerializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class RunScriptAction : ActionBase, IAdmRunScriptAction, IAdmRunScriptAction2, IAdmRunScriptAction3, IAdmPowerShellEnvironment
    {
        /// <summary>
        /// Returned both as this type's XSD name and from GetSchema, so the serializer and schema
        /// lookup agree on one qualified name.
        /// </summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName("RunScriptAction", XmlSerializationHelper.AdaxesNamespace);

        /// <summary>
        /// Defaults to a plain program; ReadXmlAttributes overwrites it with the value stored in
        /// the scriptType attribute.
        /// </summary>
        private ADM_SCRIPTTYPE_ENUM type = ADM_SCRIPTTYPE_ENUM.ADM_SCRIPTTYPE_PROGRAM;
        private string description;
        private string script;

        /// <summary>
        /// Guid.Empty means no run-as credentials are stored; ExecuteAction and WriteXml skip the
        /// credential lookup in that case.
        /// </summary>
        private Guid localDataStorageGuid = Guid.Empty;

        /// <summary>
        /// Holds the running command's ID only for the duration of Execute, so that ExecuteAction
        /// can pass it to RunScript; it is reset to Guid.Empty in Execute's finally block.
        /// </summary>
        private Guid commandId = Guid.Empty;
        /// <summary>
        /// May be set explicitly through ContextAction or borrowed from a parent command inside
        /// Execute; a borrowed value is cleared again after execution.
        /// </summary>
        private IAdmAction contextAction;

        public RunScriptAction()
        {
        }

        public RunScriptAction(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
        {
        }

        #region IAdmRunScriptAction Members

        [DirectorySerializableMember("adm-ScriptType")]
        public ADM_SCRIPTTYPE_ENUM ScriptType
        {
            get { return type; }
            set { type = value; }
        }

        [DirectorySerializableMember("adm-ScriptDescription")]
        public string ScriptDescription
        {
            get { return description; }
            set { description = value; }
        }

        [DirectorySerializableMember("adm-ScriptText")]
        public string Script
        {
            get { return script; }
            set { script = value; }
        }

        [DirectorySerializableMember("adm-LocalDataStorageId")]
        protected Guid LocalDataStorageGuid
        {
            get { return localDataStorageGuid; }
            set { localDataStorageGuid = value; }
        }

        public string LocalDataStorageId
        {
            get
            {
                // The "B" format wraps the GUID in braces, and new Guid in the setter accepts this
                // form back; a null or malformed value makes the setter throw.
                return LocalDataStorageGuid.ToString("B");
            }
            set
            {
                localDataStorageGuid = new Guid(value);
            }
        }


        public string RunAsUsername
        {
            get
            {
                // Resolves the user name from the credential stored under the current storage ID
                // instead of keeping it in a field.
                return RunScriptAsHelper.GetRunAsUsername(LocalDataStorageGuid);
            }
        }

        #endregion
        #region IAdmRunScriptAction2 Members

        public bool PowerShellInstalled
        {
            get { return PowerShellHelper.PowerShellInstalled; }
        }

        public void CanRunAs(string principalArg, string passwordArg)
        {
            RunScriptAsHelper.CanRunAs(principalArg, passwordArg);
        }

        public void RunAs(string principalArg, string passwordArg)
        {
            // SetRunAs returns the storage ID that now holds the credentials, and it replaces the
            // current one, so later lookups by ExecuteAction and WriteXml find the new entry.
            LocalDataStorageGuid = RunScriptAsHelper.SetRunAs(LocalDataStorageGuid, principalArg, passwordArg);
        }

        public IAdmAction ContextAction
        {
            get { return contextAction; }
            set
            {
                // Rejects any assignment that would make this action reachable from its own
                // context chain; a null value or an action that is not a run-script action is
                // always accepted.
                if (IsContextActionCircular(value))
                {
                    throw new ArgumentException(Strings.ErrorContextActionCircular, "value");
                }
                contextAction = value;
            }
        }

        public void PingIAdmRunScriptAction2()
        {
        }

        #endregion
        #region IAdmRunScriptAction3 Members

        public void CopyDataFromLocalStorageId(string storageId)
        {
            // As with RunAs, the helper returns the storage ID to keep, which replaces the current
            // one.
            LocalDataStorageGuid = RunScriptAsHelper.CopyDataFromLocalStorageId(LocalDataStorageGuid, storageId);
        }

        public void PingIAdmRunScriptAction3()
        {

        }

        #endregion
        #region IAdmPowerShellEnvironment Members

        public bool PowerShell2Supported
        {
            get { return PowerShellHelper.PowerShellv3Supported; }
        }

        public IAdmPowerShellCommands GetPowerShellCommands(string[] modulesArg)
        {
            return PowerShellEnvironmentCache.GetCommands();
        }

        public IAdmPowerShellCommandsHelp GetPowerShellCommandsHelp(string[] modulesArg)
        {
            return PowerShellEnvironmentCache.GetCommandsHelp();
        }

        public string[] GetModules()
        {
            return PowerShellEnvironmentCache.GetModules();
        }

        public void PingIAdmPowerShellEnvironment()
        {
        }
        #endregion

        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // The target object is ignored; only the type string is matched, case-insensitively,
            // against the same name BuildOperationTypes reports.
            return string.Compare("run script", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
        }

        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        protected override string CurrentVersion
        {
            get { return "1.0"; }
        }

        private const string attrType = "scriptType";
        private const string tagDescription = "scriptDescription";
        private const string tagScript = "scriptText";

        private const string tagRunAsUser = "un";
        private const string tagRunAsPassword = "up";
        private const string tagContextAction = "contextAction";

        private const string xsdType = "RunScriptAction";

        /// <summary>
        /// Runs a queued command whose action must be this very instance, then restores the per-run
        /// state. Any exception is converted by HandleExecutionException, and its result is
        /// returned instead of being rethrown.
        /// </summary>
        public override object Execute(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // Compared by reference, so an equal but separate copy of this action is rejected.
            if (!ReferenceEquals(command.Action, this))
            {
                throw new ArgumentException(Strings.ErrorCanNotExecuteCommandAction, "command");
            }

            bool hasContextActionForPreviousVersions = false;

            try
            {
                // This code is supposed to handle the cases of script executed by adm-RunScript which depends on an adm-Action (in version <= 5.6).
                ICommand parentCommand = null;
                // An explicitly set context action takes priority; the parent command is looked up
                // only when none is set.
                if (contextAction == null)
                {
                    parentCommand = GetParentCommand(command);

                    if (parentCommand != null)
                    {
                        contextAction = parentCommand.Action;
                        // Marks the context action as borrowed so the finally block clears it and
                        // it is not kept or serialized afterwards.
                        hasContextActionForPreviousVersions = true;
                    }
                }

                commandId = command.Id;

                // Goes through the base Execute overload with the target object, which relies on
                // commandId and contextAction already being set above.
                object execResult = Execute((IAdmTop)command.TargetObject);

                // parentCommand is non-null only when the context action was borrowed, so only in
                // that case is the parent written back to the queue.
                if (parentCommand != null)
                {
                    // Taking into the account that Execute saved the Action's context action data into storage,
                    // write the Action with updated data back into the queue.
                    PipelineProcessor.CommandQueue.UpdateCommand(parentCommand);
                }

                return execResult;
            }
            catch (Exception e)
            {
                return HandleExecutionException(e, command);
            }
            finally
            {
                // Cleared even when execution failed, so a later run looks up its parent again
                // instead of reusing a stale action.
                if (hasContextActionForPreviousVersions)
                {
                    contextAction = null;
                }
                commandId = Guid.Empty;
            }
        }

        protected override void ReadXmlPrepare(out object state)
        {
            base.ReadXmlPrepare(out state);

            // The base state is replaced by a ReadXmlState that gathers the run-as name and
            // password across ReadXmlSubElement calls.
            state = new ReadXmlState();

            ScriptDescription = string.Empty;
            Script = string.Empty;

            // Going through the setter with null passes the circularity check, because a null
            // value is not a run-script action.
            ContextAction = null;
        }

        protected override void ReadXmlAttributes(XmlReader reader, object state)
        {
            base.ReadXmlAttributes(reader, state);

            int type = XmlSerializationHelper.ReadIntAttribute(reader, attrType, null, true);
            // Validates the integer before it is cast, so a value outside ADM_SCRIPTTYPE_ENUM
            // raises an error instead of being stored.
            ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_SCRIPTTYPE_ENUM), type);
            ScriptType = (ADM_SCRIPTTYPE_ENUM)type;
        }

        /// <summary>
        /// Returns true when the current element was recognized and consumed, and false when it is
        /// left for the caller. Base-class elements are tried first.
        /// </summary>
        protected override bool ReadXmlSubElement(XmlReader reader, object state)
        {
            if (base.ReadXmlSubElement(reader, state))
            {
                return true;
            }

            if (reader.IsStartElement(tagDescription, XmlSerializationHelper.AdaxesNamespace))
            {
                ScriptDescription = reader.ReadString();
                return true;
            }

            if (reader.IsStartElement(tagScript, XmlSerializationHelper.AdaxesNamespace))
            {
                Script = reader.ReadString();
                return true;
            }

            if (reader.IsStartElement(tagRunAsUser, XmlSerializationHelper.AdaxesNamespace))
            {
                reader.ReadStartElement();
                byte[] protectedValue = XmlSerializationHelper.ReadBinaryAsBase64(reader);
                // The value is stored in the read state instead of being applied at once, because
                // RunAs needs the user name and password together, and they arrive as separate
                // elements.
                byte[] unprotectedValue = DataProtector.UnprotectData(protectedValue);

                ((ReadXmlState)state).RunAsUserName = System.Text.Encoding.UTF8.GetString(unprotectedValue);

                return true;
            }

            if (reader.IsStartElement(tagRunAsPassword, XmlSerializationHelper.AdaxesNamespace))
            {
                reader.ReadStartElement();
                byte[] protectedValue = XmlSerializationHelper.ReadBinaryAsBase64(reader);
                byte[] unprotectedValue = DataProtector.UnprotectData(protectedValue);

                ((ReadXmlState)state).RunAsUserPassword = System.Text.Encoding.UTF8.GetString(unprotectedValue);

                return true;
            }

            if (reader.IsStartElement(tagContextAction, XmlSerializationHelper.AdaxesNamespace))
            {                
                // The nested action is deserialized and assigned through ContextAction, so a
                // circular chain is rejected while reading.
                ContextAction = (IAdmAction)XmlSerializationHelper.DeserializeObject(reader, false);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs after every sub-element has been read, so both decoded credential values are
        /// available at this point.
        /// </summary>
        protected override void ReadXmlComplete(object state)
        {
            base.ReadXmlComplete(state);

            string runAsUserName = ((ReadXmlState)state).RunAsUserName;
            string runAsUserPassword = ((ReadXmlState)state).RunAsUserPassword;

            // Credentials are re-stored when either value is present. If neither is present, the
            // storage ID read from the directory member stays as it is.
            if (!string.IsNullOrEmpty(runAsUserName) || !string.IsNullOrEmpty(runAsUserPassword))
            {
                // Cleared first so that SetRunAs receives Guid.Empty rather than any ID set
                // earlier, and its returned ID becomes the action's storage ID.
                LocalDataStorageGuid = Guid.Empty;
                RunAs(runAsUserName, runAsUserPassword);
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // XmlWriter requires attributes before any child content, so the type attribute is
            // written before base.WriteXml and the elements.
            XmlSerializationHelper.WriteIntAttribute(writer, RunScriptAction.attrType,
                null,
                (int)ScriptType);

            base.WriteXml(writer);

            // An empty description is omitted; ReadXmlPrepare resets the description to an empty
            // string, so reading the XML back gives the same value.
            if (!string.IsNullOrEmpty(ScriptDescription))
            {
                writer.WriteElementString(RunScriptAction.tagDescription, XmlSerializationHelper.AdaxesNamespace, ScriptDescription);
            }

            writer.WriteElementString(RunScriptAction.tagScript, XmlSerializationHelper.AdaxesNamespace, Script);

            // Credentials are written only when a storage ID is set and the credential manager
            // still holds an entry for it. They are written as UTF-8 bytes passed through
            // DataProtector and base64-encoded, mirroring the decoding in ReadXmlSubElement.
            if (LocalDataStorageGuid != Guid.Empty)
            {
                var credential = RunScriptAsCredentialManager.Instance.GetCredential(LocalDataStorageGuid);
                if (credential != null)
                {
                    string username = RunScriptAsHelper.GetRunAsUsername(credential);
                    string password = credential.Password;

                    byte[] protectedUsername = DataProtector.ProtectData(System.Text.Encoding.UTF8.GetBytes(username));
                    byte[] protectedPassword = DataProtector.ProtectData(System.Text.Encoding.UTF8.GetBytes(password));

                    writer.WriteStartElement(tagRunAsUser, XmlSerializationHelper.AdaxesNamespace);
                    writer.WriteBase64(protectedUsername, 0, protectedUsername.Length);
                    writer.WriteEndElement();

                    writer.WriteStartElement(tagRunAsPassword, XmlSerializationHelper.AdaxesNamespace);
                    writer.WriteBase64(protectedPassword, 0, protectedPassword.Length);
                    writer.WriteEndElement();
                }
            }

            // The context action is wrapped in its own element so that ReadXmlSubElement can
            // recognize it by tag before deserializing the inner object.
            if (contextAction != null)
            {
                // Write inner object tag.
                writer.WriteStartElement(RunScriptAction.tagContextAction, XmlSerializationHelper.AdaxesNamespace);
                XmlSerializationHelper.SerializeObject(contextAction, writer, false); 
                writer.WriteEndElement();
            }
        }

        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return RunScriptAction.xsdTypeQualifiedName;
        }

        /// <summary>
        /// Replaces value references in the script text with values taken from the target object,
        /// then passes on any warnings from the resolver. The target must be an Adsi.IAdmObject for
        /// the context builder cast to succeed.
        /// </summary>
        protected override void ResolveContainedValueReferences(IAdmTop targetObject, IPropertyValueRetriever customRetriever, System.Collections.Generic.List<string> warnings)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }
            if (warnings == null)
            {
                throw new ArgumentNullException("warnings");
            }

            base.ResolveContainedValueReferences(targetObject, customRetriever, warnings);

            // The three templates supply messages for one invalid reference, for several invalid
            // references, and for a script that becomes empty after resolving.
            ValueReferencesHelper resolver = new ValueReferencesHelper(Strings.ErrorInvalidReferenceInScriptTemplate, 
                Strings.ErrorInvalidReferencesInScriptTemplate, Strings.ErrorEmptyScriptAfterResolvingReferencesTemplate);
            AdmObjectResolveValueReferenceContextBuilder builder =
                new AdmObjectResolveValueReferenceContextBuilder((Adsi.IAdmObject)targetObject);
            // Values are escaped for PowerShell whatever ScriptType is.
            var context = builder
                .SetCustomValueRetriever(customRetriever)
                .SetValueFormatter(EscapeValuePropertyValueFormatter.ForPowerShell)
                .BuildResult();

            // Overwrites the stored script text, so the action holds the resolved script from this
            // point on.
            Script = resolver.ResolveValueReference(Script, context);

            if (resolver.Warnings != null && resolver.Warnings.Length > 0)
            {
                warnings.AddRange(resolver.Warnings);
            }
        }

        /// <summary>
        /// Exists only while XML is being read; it carries the decoded credentials from
        /// ReadXmlSubElement to ReadXmlComplete.
        /// </summary>
        private class ReadXmlState
        {
            public string RunAsUserName { get; set; }
            public string RunAsUserPassword { get; set; }
        };

        /// <summary>
        /// Follows the context-action chain recursively. The walk stops with false at the first
        /// link that is not an IAdmRunScriptAction2 (including null), and with true if this
        /// instance is reached. For example, if B's context action is this action A, then assigning
        /// B to A is rejected.
        /// </summary>
        private bool IsContextActionCircular(IAdmAction newContextAction)
        {
            var contextScriptAction = newContextAction as IAdmRunScriptAction2;

            if (contextScriptAction == null)
            {
                return false;
            }

            if (ReferenceEquals(this, contextScriptAction))
            {
                return true;
            }

            return IsContextActionCircular(contextScriptAction.ContextAction);
        }

        private static ICommand GetParentCommand(ICommand command)
        {
            try
            {
                // Get the Action that needs the data of the current Action.
                var parentCommandId = PipelineProcessor.CommandQueue.GetParentCommandId(command.Id);
                
                // The queue reports Guid.Empty when there is no parent; a COMException from either
                // call is also treated as having no parent.
                return parentCommandId.Equals(Guid.Empty) ? null : PipelineProcessor.CommandQueue.GetCommand(parentCommandId);
            }
            catch (COMException)
            {
                // The parent action was not found.
                return null;
            }
        }

        #region ActionBase overrides

        protected override void BuildOperationTypes(IAdmTop targetObject, System.Collections.Generic.IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            operationTypes.Add("run script");
        }

        /// <summary>
        /// Runs the script through the target's IAdmRunScriptOps and always returns null. A target
        /// that does not implement that interface causes an InvalidCastException with a formatted
        /// message.
        /// </summary>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            CheckTargetObject(targetObject, false);

            IAdmRunScriptOps ops = targetObject as IAdmRunScriptOps;
            if (ops == null)
            {
                throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture,
                                                             Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                                                             typeof(IAdmRunScriptOps)));
            }

            string username = null;
            string password = null;

            // Username and password stay null when no storage ID is set or no credential is found,
            // so RunScript is then called without run-as credentials.
            if (LocalDataStorageGuid != Guid.Empty)
            {
                var credential = RunScriptAsCredentialManager.Instance.GetCredential(LocalDataStorageGuid);
                if (credential != null)
                {
                    username = RunScriptAsHelper.GetRunAsUsername(credential);
                    password = credential.Password;
                }
            }

            // commandId and contextAction hold values here only when the call comes through
            // Execute; outside it, commandId is Guid.Empty.
            ops.RunScript(ScriptType, Script, ScriptDescription, username, password, commandId, contextAction);

            return null;
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            // Falls back to the not-available text when there is no description, so the template
            // always receives a name.
            string scriptDescription = !string.IsNullOrEmpty(ScriptDescription)
                ? ScriptDescription
                : Strings.NotAvailable;
            string result = string.Format(CultureInfo.CurrentCulture, GetTemplate(),
                context.Formatter.EncloseObjectName(scriptDescription), context.GetTargetObjectDisplayName());

            context.ResultBuilder.SetPrimaryItem(result);
        }

        #endregion ActionBase overrides

        /// <summary>
        /// Only the PowerShell and program script types have display templates; any other
        /// ScriptType value throws InvalidOperationException.
        /// </summary>
        private string GetTemplate()
        {
            if (ScriptType == ADM_SCRIPTTYPE_ENUM.ADM_SCRIPTTYPE_POWERSHELL)
                return ActionNameTemplates.RunPowerShellScriptPresentCapitalized;
            if (ScriptType == ADM_SCRIPTTYPE_ENUM.ADM_SCRIPTTYPE_PROGRAM)
                return ActionNameTemplates.RunProgramPresentCapitalized;

            throw new InvalidOperationException();
        }
    }
}
