using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

using Daldalio.Adaxes.Directory.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Logging;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Reads an action, modification or general log of an object.
    /// </summary>
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    [DirectorySerializable]
    public class ReadLogAction : ActionBase, IAdmReadLogAction
    {
        private const string tagLogType = "logType";

        private const string xsdType = "ReadLogAction";
        private const string currentVersion = "1.0";

        /// <summary>
        /// Defaults to the action log, so a freshly constructed or deserialized action with no
        /// logType element reads the action log.
        /// </summary>
        private LogTypeInfo logTypeInfo = LogTypeInfo.GetLogTypeInfo(ADM_LOG_TYPE_ENUM.ADM_LOG_TYPE_ACTIONLOG);

        private static readonly XmlQualifiedName xsdTypeQualifiedName = 
            new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesXmlNamespace);

        /// <summary>
        /// Strategy object per log type. LogType, the operation type string, execution and display
        /// text all come from the one instance held in logTypeInfo, so they cannot disagree with
        /// one another.
        /// </summary>
        abstract class LogTypeInfo
        {
            public abstract ADM_LOG_TYPE_ENUM LogType { get; }

            public abstract string OperationType { get; }

            public abstract object Execute(IAdmTop targetObject);

            public abstract void BuildOperationDisplayData(BuildDisplayDataContext context);

            /// <summary>
            /// Shared stateless singletons. Switching LogType swaps the reference and allocates
            /// nothing, and instances may be compared by reference.
            /// </summary>
            private static readonly LogTypeInfo actionLogInfo = new ActionLogInfo();
            private static readonly LogTypeInfo modificationLogInfo = new ModificationLogInfo();
            private static readonly LogTypeInfo summaryLogInfo = new GeneralLogInfo();

            /// <summary>
            /// Only the three listed log types are accepted. Any other value, including one read
            /// from XML, throws instead of leaving the action in an undefined state.
            /// </summary>
            public static LogTypeInfo GetLogTypeInfo(ADM_LOG_TYPE_ENUM logType)
            {
                switch (logType)
                {
                    case ADM_LOG_TYPE_ENUM.ADM_LOG_TYPE_ACTIONLOG:
                        return actionLogInfo;

                    case ADM_LOG_TYPE_ENUM.ADM_LOG_TYPE_MODIFICATIONLOG:
                        return modificationLogInfo;

                    case ADM_LOG_TYPE_ENUM.ADM_LOG_TYPE_GENERALLOG:
                        return summaryLogInfo;

                    default:
                        // The parameter name reported is "logType", which matches the serialized
                        // element name rather than a method parameter.
                        throw new ArgumentOutOfRangeException(tagLogType);
                }
            }
        }

        class ActionLogInfo : LogTypeInfo
        {
            public override ADM_LOG_TYPE_ENUM LogType
            {
                get { return ADM_LOG_TYPE_ENUM.ADM_LOG_TYPE_ACTIONLOG; }
            }

            public override string OperationType
            {
                // These strings are stored in operation type lists and matched case-insensitively
                // by IsOperationOfType. Changing them changes what existing filters match.
                get { return "read action log"; }
            }

            public override object Execute(IAdmTop targetObject)
            {
                // This cast throws InvalidCastException when the target does not support an action
                // log. The action depends on the caller choosing a suitable target.
                var actionLog = (IActionLogAwareObject)targetObject;
                return actionLog.GetActionLog();
            }

            public override void BuildOperationDisplayData(BuildDisplayDataContext context)
            {
                string name = string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.ReadActivityLogPresentSpecificCapitalized,
                    context.GetTargetObjectDisplayName());

                context.ResultBuilder.SetPrimaryItem(name);
            }
        }

        class ModificationLogInfo : LogTypeInfo
        {
            public override ADM_LOG_TYPE_ENUM LogType
            {
                get { return ADM_LOG_TYPE_ENUM.ADM_LOG_TYPE_MODIFICATIONLOG; }
            }

            public override string OperationType
            {
                get { return "read modification log"; }
            }

            public override object Execute(IAdmTop targetObject)
            {
                return AdmObjectHelper.GetModificationLog((IAdmObject)targetObject);
            }

            public override void BuildOperationDisplayData(BuildDisplayDataContext context)
            {
                string name = string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.ReadModificationLogPresentSpecificCapitalized,
                    context.GetTargetObjectDisplayName());

                context.ResultBuilder.SetPrimaryItem(name);
            }
        }

        class GeneralLogInfo : LogTypeInfo
        {
            public override ADM_LOG_TYPE_ENUM LogType
            {
                get { return ADM_LOG_TYPE_ENUM.ADM_LOG_TYPE_GENERALLOG; }
            }

            public override string OperationType
            {
                get { return "read general log"; }
            }

            public override object Execute(IAdmTop targetObject)
            {
                // The general log is read from the service log object. Any other target type fails
                // this cast.
                var serviceLog = (IAdmServiceLog) targetObject;
                return serviceLog.GeneralLog;
            }

            public override void BuildOperationDisplayData(BuildDisplayDataContext context)
            {
                var name = string.Format(
                    CultureInfo.CurrentCulture,
                    ActionNameTemplates.ReadGeneralLogPresentSpecificCapitalized,
                    context.GetTargetObjectDisplayName());

                context.ResultBuilder.SetPrimaryItem(name);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadLogAction"/> class.
        /// </summary>
        public ReadLogAction()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadLogAction"/> class.
        /// </summary>
        /// <param name="clientContext">Client connection context.</param>
        /// <param name="pipelined">Whether the action will operate on <see cref="CommandBase">operation</see> pipelined objects.</param>
        public ReadLogAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Explicit COM-facing implementation that forwards to the public property, so both always
        /// report the same value.
        /// </summary>
        ADM_LOG_TYPE_ENUM IAdmReadLogAction.LogType
        {
            get { return LogType; }
        }

        /// <summary>
        /// Writes XML representation of the object.
        /// <para>
        /// This method is called when serializing the command to command storage
        /// or generating XML for <see cref="http://msdn.microsoft.com/en-us/library/system.activities.activity.displayname.aspx">Activity.DisplayName</see>
        /// in case of custom workflow activities.
        /// </para>
        /// </summary>
        /// <param name="writer"><see cref="http://msdn.microsoft.com/en-us/library/system.xml.xmlwriter.aspx">XmlWriter</see> used for serialization.</param>
        /// <exception cref="ArgumentNullException"><paramref name="writer"/> is <lang name="null"/>.</exception>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            // Base elements are written first. Element order must stay in step with
            // ReadXmlSubElement, which lets the base consume its own elements first.
            base.WriteXml(writer);

            // Stored as the integer enum value, not its name. For example, a numeric value of 2 is
            // written as "2". Renumbering the enum would change how saved commands load.
            writer.WriteElementString(tagLogType, XmlSerializationHelper.AdaxesXmlNamespace,
                XmlConvert.ToString((int) LogType));
        }

        /// <summary>
        /// Retrieves XML schema of the type.
        /// </summary>
        /// <param name="schemas"></param>
        /// <returns>XmlQualifiedName of the type.</returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null) throw new ArgumentNullException("schemas");

            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return xsdTypeQualifiedName;
        }

        /// <summary>
        /// Reads a custom element from XML representation of the object.
        /// An overrider should invoke base method if the element is not known for it and thus unprocessed.
        /// <para>
        /// This method is called when deserializing the command from the command storage.
        /// </para>
        /// </summary>
        /// <param name="reader"><see cref="http://msdn.microsoft.com/en-us/library/system.xml.xmlreader.aspx">XmlReader</see> used for deserialization.</param>
        /// <param name="state">An object containing currently processing element name.</param>
        /// <returns><lang name="true" /> if element has been processed; <lang name="false" /> otherwise.</returns>
        protected override bool ReadXmlSubElement(XmlReader reader, object state)
        {
            // Base elements take priority. This override only sees elements the base did not
            // recognise.
            if (base.ReadXmlSubElement(reader, state)) return true;

            if (reader.IsStartElement(tagLogType, XmlSerializationHelper.AdaxesXmlNamespace))
            {
                // An empty logType element keeps the current value, which defaults to the action
                // log, instead of failing.
                if (reader.IsEmptyElement == false)
                {
                    string logTypeValue = reader.ReadString();
                    // A non-numeric value throws FormatException. An unknown number is rejected by
                    // the LogType setter.
                    LogType = (ADM_LOG_TYPE_ENUM)XmlConvert.ToInt32(logTypeValue);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets version to which the action is currently serialized to command.
        /// </summary>
        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        /// <summary>
        /// Gets or sets <see cref="ADM_LOG_TYPE_ENUM">read log type</see>.
        /// The parameter must be one of <see cref="ADM_LOG_TYPE_ENUM.LOG_TYPE_ACTION_USE">LOG_TYPE_ACTION_USE</see>,
        /// <see cref="ADM_LOG_TYPE_ENUM.LOG_TYPE_MODIFICATION">LOG_TYPE_MODIFICATION</see> or
        /// <see cref="ADM_LOG_TYPE_ENUM.LOG_TYPE_GENERAL">LOG_TYPE_GENERAL</see>.
        /// </summary>
        public ADM_LOG_TYPE_ENUM LogType
        {
            get { return logTypeInfo.LogType; }
            // The setter validates by replacing the strategy object. An invalid value throws and
            // leaves the previous type in place.
            set { logTypeInfo = LogTypeInfo.GetLogTypeInfo(value); }
        }

        /// <summary>
        /// Gets <see cref="XmlQualifiedName">XML qualified name</see> of the element
        /// describing specific action semantics in XML command template.
        /// </summary>
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        /// <inheritdoc/>
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            ExceptionHelper.ThrowIfNull(targetObject, "targetObject");
            ExceptionHelper.ThrowIfNull(operationTypes, "operationTypes");

            operationTypes.Add(logTypeInfo.OperationType);
        }

        /// <summary>
        /// Determines whether the specific operation type belongs to this action type 
        /// </summary>
        /// <param name="targetObjectArg">Target object that is to be checked</param>
        /// <param name="typeArg">* type string describing the operation the action performs
        /// * type string describing the action type</param>
        /// <returns><lang name="true"/> if typeArg is known for this action; <see langword="false"/> otherwise</returns>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // Case-insensitive, and it ignores the target object. Only the current log type's
            // operation string matches.
            return StringComparer.OrdinalIgnoreCase.Equals(typeArg, logTypeInfo.OperationType);
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="targetObject">Object to execute the action for.</param>
        /// <returns>Returns result of the execution.</returns>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            ExceptionHelper.ThrowIfNull(targetObject, "targetObject");

            return logTypeInfo.Execute(targetObject);
        }

        /// <inheritdoc/>
        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            logTypeInfo.BuildOperationDisplayData(context);
        }
    }
}
