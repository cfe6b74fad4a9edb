/*
 * Represents a command whose stored XML could not be deserialized. It keeps the caught exception
 * and the raw XML bytes, and running the action logs that XML and rethrows the exception, so the
 * failure shows up as a result of the action. It reports "command serialization error" both for
 * type matching and for its operation-type list. ReadXml, WriteXml, XsdTypeQualifiedName and
 * CurrentVersion all throw NotSupportedException, so an instance can exist only in memory and can
 * never be stored again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using SystemLog = Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    public class ReportCommandSerializationErrorAction : ActionBase
    {
        /// <summary>
        /// The operation type name of the action.
        /// </summary>
        private const string OperationTypeCommandSerializationError = "command serialization error";

        /// <summary>
        /// Exception caught while reading the command. It may be null, and then ExecuteAction
        /// throws a generic SerializationException instead.
        /// </summary>
        private readonly Exception thrownException;
        /// <summary>
        /// Raw UTF-8 bytes of the command XML that failed to load. They are only used for logging,
        /// and only when thrownException is also set.
        /// </summary>
        private readonly byte[] serializationDataXml;

        public ReportCommandSerializationErrorAction(Exception thrownException, byte[] serializationDataXml, 
            ClientContext clientContext, bool pipelined) 
            : base(clientContext, pipelined)
        {
            this.thrownException = thrownException;
            this.serializationDataXml = serializationDataXml;
        }

        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // Ordinal, case-insensitive match, so "Command Serialization Error" matches too. The
            // target object plays no part.
            return string.Compare(OperationTypeCommandSerializationError, typeArg, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public override void ReadXml(XmlReader reader)
        {
            ThrowDeserializationNotSupported();
        }

        public override void WriteXml(XmlWriter writer) 
        {
            ThrowDeserializationNotSupported();
        }

        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null) throw new ArgumentNullException("operationTypes");

            operationTypes.Add(OperationTypeCommandSerializationError);
        }

        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get 
            { 
                // The helper always throws, so the return below is never reached. It only gives
                // the getter a return statement.
                ThrowDeserializationNotSupported();
                return null;
            }
        }

        protected override string CurrentVersion
        {
            get
            {
                ThrowDeserializationNotSupported();
                return null;
            }
        }

        protected override object ExecuteAction(IAdmTop targetObject)
        {
            //Log the XML if serialization exception was caught
            if (thrownException != null)
            {
                // A null buffer skips the log entry, but the stored exception is still rethrown.
                if (serializationDataXml != null)
                {
                    string xml = Encoding.UTF8.GetString(serializationDataXml);
                    string logMessageText = string.Format(
                        CultureInfo.CurrentCulture, Strings.ErrorCommandDeserializationActionLogMessageWithXmlTemplate, xml);

                    // The logged text embeds the decoded XML through a localized template and
                    // attaches the original exception.
                    Logger.Log(2118, logMessageText, new SystemLog.LogMessageOptions
                    {
                        Exception = thrownException
                    });
                }

                throw thrownException;
            }
            else
            {
                // Reached when the action was built without an exception. Execution still fails,
                // so this action can never complete successfully.
                throw new SerializationException(Strings.ErrorCommandDeserializationActionNoExceptionMessage);
            }
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            // The name is a fixed template with no target or data placeholders, so display text is
            // the same for every target.
            var name = ActionNameTemplates.ReportCommandSerializationError;
            context.ResultBuilder.SetPrimaryItem(name);
        }

        private static void ThrowDeserializationNotSupported()
        {
            throw new NotSupportedException(string.Format(
                CultureInfo.CurrentCulture, Strings.ErrorCommandDeserializationActionAttemptToSerializeTemplate, OperationTypeCommandSerializationError));
        }
    }
}
