/*
 * Records the creation or delivery of a report document as a pipeline action, so that it can be
 * stored, re-run and shown in logs. The action does no report work itself: ExecuteAction replays
 * the stored execution log entries as execution events and then rethrows any stored exception. All
 * of its state is packed by the SerializedXml property into one XML string: action type, document
 * type and name, recipient GUID, log, exception and delivery settings. WriteXml writes that string
 * as a single element, ReadXmlSubElement passes it back to the setter, and the property is also
 * marked for directory serialization. The recipient is held either as a bound object or as a GUID
 * that is bound on first read. Display data combines the document type, the document name or
 * target, and either the recipient or the delivery destinations into one localized operation name.
 */
using System;
using System.Xml;
using System.Text;
using System.Xml.Schema;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;

using Daldalio.Adaxes.Reports.Document;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Models.DisplayData;

using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Reports.Schedule;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Generates a report document.
    /// </summary>
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    [DirectorySerializable]
    public class ReportDocumentAction : ActionBase, IAdmReportDocumentAction
    {
        /// <summary>
        /// The operation type names of the two action types, creating and delivering a report document.
        /// </summary>
        private const string OperationTypeCreateReportDocument = "create report document";
        private const string OperationTypeDeliverReportDocument = "deliver report document";

        private const string currentVersion = "1.0";

        private const string xsdType = "ReportDocumentAction";
        /// <summary>
        /// These names are used only inside the SerializedXml payload. The attributes sit on the
        /// actionData root. The log, exception and deliveryInfo elements are its children, in that
        /// order, and the setter reads them positionally in that same order.
        /// </summary>
        private const string xmlElementSerializedXmlData = "serializedXmlData";
        private const string xmlAttributeActionType = "actionType";
        private const string xmlAttributeDocumentType = "docType";
        private const string xmlAttributeDocumentName = "docName";        
        private const string xmlAttributeRecipientGuid = "recipientGuid";
        private const string xmlElementActionData = "actionData";
        private const string xmlElementLog = "log";
        private const string xmlElementException = "excpetion";
        private const string xmlElementDeliveryInfo = "deliveryInfo";

        private static readonly XmlQualifiedName xsdTypeQualifiedName = 
            new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesXmlNamespace);

        /// <summary>
        /// These initial values are the same ones the SerializedXml setter restores when it is
        /// given a null or empty string.
        /// </summary>
        private ADM_REPORTDOCUMENTACTIONTYPE_ENUM actionType = ADM_REPORTDOCUMENTACTIONTYPE_ENUM.ADM_REPORTDOCUMENTACTIONTYPE_CREATE;
        private ADM_REPORTDOCUMENTTYPE_ENUM documentType = ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_UNDEFINED;
        private string documentName;
        /// <summary>
        /// Guid.Empty means that no GUID is pending. The GUID and the recipient object below are
        /// cleared against each other by their setters, so normally only one of them carries the
        /// recipient.
        /// </summary>
        private Guid recipientGuid = Guid.Empty;
        private IAdmExecutionLogEntryCollection log;
        private Exception exception;
        /// <summary>
        /// Cached recipient object. It is filled either by the Recipient setter or by binding
        /// recipientGuid on first read.
        /// </summary>
        private IAdmTop recipient;
        private IAdmReportDelivery deliveryInfo;

        /// <summary>
        /// Initializes <see cref="ReportDocumentAction"/> class
        /// </summary>
        public ReportDocumentAction()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDocumentAction"/> class.
        /// </summary>
        /// <param name="clientContext">Client connection context.</param>
        /// <param name="pipelined">Whether the action will operate on <see cref="CommandBase">operation</see> pipelined objects.</param>
        public ReportDocumentAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Gets or sets <see cref="ADM_REPORTDOCUMENTACTIONTYPE_ENUM">report document action type</see>.
        /// </summary>
        public ADM_REPORTDOCUMENTACTIONTYPE_ENUM ActionType
        {
            get { return actionType; }
            set { actionType = value; }
        }

        /// <summary>
        /// Gets or sets <see cref="ADM_REPORTDOCUMENTTYPE_ENUM">report document type</see>.
        /// </summary>
        public ADM_REPORTDOCUMENTTYPE_ENUM DocumentType
        {
            get { return documentType; }
            set { documentType = value; }
        }

        /// <summary>
        /// Gets or sets report file name (mostly used for delivery-only operations).
        /// </summary>
        public string DocumentName
        {
            get { return documentName; }
            set { documentName = value; }
        }

        /// <summary>
        /// Gets or sets exception which occurred during the generation.
        /// </summary>
        public object Exception
        {
            get { return exception; }
            // The cast throws InvalidCastException for any non-null value that is not an
            // Exception. Null clears the stored exception.
            set { exception = (Exception)value; }
        }

        /// <summary>
        /// Gets or sets generation log.
        /// </summary>
        public IAdmExecutionLogEntryCollection Log
        {
            get { return log; }
            set { log = value; }
        }

        /// <summary>
        /// Gets or sets the report recipient.
        /// </summary>
        public IAdmTop Recipient
        {
            get
            {
                // Get the recipient object from Guid if Recipient is null.
                if ((recipient == null) && (recipientGuid != Guid.Empty))
                {
                    // Binding caches the object but leaves recipientGuid set. RecipientGuid
                    // therefore keeps returning the stored GUID without touching the object.
                    recipient = AdmObjectBinder.BindToObject(recipientGuid, ClientContext, Pipelined);
                }

                // The object is passed through GetPipelined on every read, so the result follows
                // this action's Pipelined flag.
                return AdsiHelper.GetPipelined(recipient, Pipelined);
            }
            set
            {
                // Clearing the GUID makes later reads use this object instead of rebinding.
                // RecipientGuid then takes the GUID from the object itself.
                recipient = AdsiHelper.GetPipelined(value, Pipelined);
                recipientGuid = Guid.Empty;
            }
        }

        /// <summary>
        /// Gets or sets report delivery settings.
        /// </summary>
        public IAdmReportDelivery Delivery
        {
            get { return deliveryInfo; }
            set { deliveryInfo = value; }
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
            // Any action type value other than create or deliver matches no operation string and
            // returns false.
            switch (ActionType)
            {
                case ADM_REPORTDOCUMENTACTIONTYPE_ENUM.ADM_REPORTDOCUMENTACTIONTYPE_CREATE:
                    // Ordinal, case-insensitive comparison, so "Create Report Document" also
                    // matches. The target object is ignored.
                    return string.Compare(OperationTypeCreateReportDocument, typeArg, StringComparison.OrdinalIgnoreCase) == 0;
                case ADM_REPORTDOCUMENTACTIONTYPE_ENUM.ADM_REPORTDOCUMENTACTIONTYPE_DELIVER:
                    return string.Compare(OperationTypeDeliverReportDocument, typeArg, StringComparison.OrdinalIgnoreCase) == 0;
            }

            return false;
        }

        /// <summary>
        /// Gets <see cref="XmlQualifiedName">XML qualified name</see> of the element
        /// describing specific action semantics in XML command template.
        /// </summary>
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return xsdTypeQualifiedName; }
        }

        /// <summary>
        /// Gets version to which the action is currently serialized to command.
        /// </summary>
        protected override string CurrentVersion
        {
            get { return currentVersion; }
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

            // Base elements are written first. ReadXmlSubElement also offers each element to the
            // base class first, so both sides agree on which class owns which element.
            base.WriteXml(writer);

            // The whole state is written as the text of one element. The writer escapes the inner
            // markup, and ReadString returns it unescaped.
            writer.WriteElementString(xmlElementSerializedXmlData, XmlSerializationHelper.AdaxesXmlNamespace, 
                SerializedXml);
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
            if (base.ReadXmlSubElement(reader, state)) return true;

            if (reader.IsStartElement(xmlElementSerializedXmlData, XmlSerializationHelper.AdaxesXmlNamespace))
            {
                // An empty element gives an empty string, and the setter then resets every
                // serialized field to its initial value.
                SerializedXml = reader.ReadString();
                return true;
            }

            return false;
        }

        /// <inheritdoc/>
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null) throw new ArgumentNullException("operationTypes");

            // Action types other than create or deliver add nothing to the list.
            switch (ActionType)
            {
                case ADM_REPORTDOCUMENTACTIONTYPE_ENUM.ADM_REPORTDOCUMENTACTIONTYPE_CREATE:
                    operationTypes.Add(OperationTypeCreateReportDocument);
                    break;
                case ADM_REPORTDOCUMENTACTIONTYPE_ENUM.ADM_REPORTDOCUMENTACTIONTYPE_DELIVER:
                    operationTypes.Add(OperationTypeDeliverReportDocument);
                    break;
            }
        }

        protected override object ExecuteAction(IAdmTop targetObject)
        {
            // The target is only checked for null. Execution does not use it beyond that.
            if (targetObject == null) throw new ArgumentNullException("targetObject");

            // Log entries are raised before the exception is rethrown, so listeners receive the
            // recorded log even when the action ends in failure.
            CopyExecutionLog();  // immitate the execution log of the execution event being called.
            if (exception != null) throw exception;
            // On success the action yields no result value.
            return null;
        }

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        { 
            ExceptionHelper.ThrowIfNull(context, "context");

            // Text for the document type. It is placeholder {0} of the operation-name template.
            var documentTypeText = AdmReportDocument.GetTypeText(DocumentType);
            string targetName;

            // A null or empty document name falls back to the target's display name. Otherwise the
            // name is enclosed by the context's formatter. For example, with DocumentName
            // "Weekly.pdf" the file name is shown, not the target object.
            if (string.IsNullOrEmpty(DocumentName))
            {
                targetName = context.GetTargetObjectDisplayName();
            }
            else
            {
                targetName = context.Formatter.EncloseObjectName(DocumentName);
            }

            // Recipient or delivery destinations, formatted for XML or plain text to match the
            // context. This is placeholder {2}.
            var dataSpecificForName = GetSpecificDataForOperationName(context.IsXmlFormat);

            // The template is picked by action type and filled as {0} document type, {1} target or
            // document name, {2} recipient or destinations.
            string operationName = string.Format(CultureInfo.CurrentCulture, GetTemplate(),
                documentTypeText, targetName, dataSpecificForName);

            context.ResultBuilder.SetPrimaryItem(operationName);
        }

        /// <summary>
        /// The attribute links this property to the AdmSerializedXmlData attribute name, so
        /// directory serialization and WriteXml use the same string format.
        /// </summary>
        [DirectorySerializableMember(Ldap.AttributeNames.AdmSerializedXmlData)]
        internal string SerializedXml
        {
            get
            {
                // Indent stays false so no whitespace nodes appear between elements. The setter
                // relies on a single Read to step from one child element to the next.
                var settings = new XmlWriterSettings
                {
                    Encoding = Encoding.UTF8,
                    Indent = false,
                    //we don't need to check charachters as we no need schema
                    //to write values, instead we need original values
                    CheckCharacters = false
                };

                byte[] inputXmlBuffer;

                // The writer must be disposed, and so flushed, before ToArray. That is why the
                // buffer is copied only after the inner using block closes.
                using (var stream = new MemoryStream())
                {
                    using (XmlWriter writer = XmlWriter.Create(stream, settings))
                    {
                        // Serialize action data.
                        writer.WriteStartElement(xmlElementActionData);

                        // Both enums are stored as integers. The setter checks each one against
                        // its enum before casting back.
                        XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeActionType, null,
                            (int)ActionType);

                        XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeDocumentType, null,
                            (int)DocumentType);
                        
                        writer.WriteAttributeString(xmlAttributeDocumentName, DocumentName);

                        // When only a recipient object is set, this reads its ObjectGuid. That
                        // read can bind through Recipient, so serializing may access the
                        // directory.
                        XmlSerializationHelper.WriteGuidAttribute(writer, xmlAttributeRecipientGuid, null,
                            RecipientGuid );
                        
                        // Serialize log.
                        writer.WriteStartElement(xmlElementLog);

                        // A log that does not implement IXmlSerializable produces an empty log
                        // element, which the setter reads back as a null log.
                        var serializableLog = log as IXmlSerializable;
                        if (serializableLog != null)
                        {
                            serializableLog.WriteXml(writer);
                        }
                        writer.WriteEndElement();     
            
                        // Serialize exception.
                        writer.WriteStartElement(xmlElementException);

                        // With no exception the element stays empty. Otherwise the exception
                        // object is written as base64 text inside it.
                        if (exception != null)
                        {
                            XmlSerializationHelper.WriteSerializedObjectAsBase64(writer,
                                exception);
                        }
                        writer.WriteEndElement();
            
                        // Serialize delivery info.
                        writer.WriteStartElement(xmlElementDeliveryInfo);

                        // Delivery settings follow the same rule as the log: non-serializable or
                        // null settings leave an empty element and come back as null.
                        var serializableDeliveryInfo = deliveryInfo as IXmlSerializable;
                        if (serializableDeliveryInfo != null)
                        {
                            serializableDeliveryInfo.WriteXml(writer);
                        }
                        writer.WriteEndElement();

                        // Closes actionData. The three child elements above must stay in this
                        // order for the setter to read them.
                        writer.WriteEndElement();
                    }

                    inputXmlBuffer = stream.ToArray();
                }

                // The bytes are decoded as UTF-8 to match the encoding the writer was given. The
                // setter re-encodes with the same encoding before parsing.
                return Encoding.UTF8.GetString(inputXmlBuffer);
            }
            set
            {
                // Null or empty input resets the serialized fields to the values they start with,
                // and nothing is parsed.
                if (string.IsNullOrEmpty(value))
                {
                    actionType = ADM_REPORTDOCUMENTACTIONTYPE_ENUM.ADM_REPORTDOCUMENTACTIONTYPE_CREATE;
                    documentType = ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_UNDEFINED;
                    documentName = null;
                    log = null;
                    exception = null;
                    recipientGuid = Guid.Empty;
                    deliveryInfo = null;

                    return;
                }

                // The string is turned back into UTF-8 bytes so that XmlReader can parse it from a
                // stream with the settings below.
                byte[] buffer = Encoding.UTF8.GetBytes(value);

                using (var stream = new MemoryStream(buffer))
                {
                    var settings = new XmlReaderSettings
                    {
                        ValidationType = ValidationType.None,
                        IgnoreComments = true,
                        //we don't need to check charachters as we no need schema to 
                        //write values, instead we need original values
                        CheckCharacters = false
                    };

                    using (XmlReader reader = XmlReader.Create(stream, settings))
                    {
                        // Deserialize action data.
                        reader.ReadToFollowing(xmlElementActionData);

                        // Every attribute is read as required. The null namespace matches the null
                        // namespace the getter wrote.
                        const bool required = true;
                        const string serializedNS = null;
                        int actionTypeVal = XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeActionType,
                            serializedNS, required);
                        // The integer is checked before the cast, so an undefined number is
                        // rejected instead of being stored as an out-of-range enum value.
                        ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_REPORTDOCUMENTACTIONTYPE_ENUM), actionTypeVal);
                        ActionType = (ADM_REPORTDOCUMENTACTIONTYPE_ENUM)actionTypeVal;

                        int docTypeVal = XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeDocumentType,
                            serializedNS, required);
                        ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_REPORTDOCUMENTTYPE_ENUM), docTypeVal);
                        DocumentType = (ADM_REPORTDOCUMENTTYPE_ENUM)docTypeVal;
                
                        DocumentName = XmlSerializationHelper.ReadStringAttribute(reader,
                            xmlAttributeDocumentName, serializedNS, required);
                
                        // This goes through the private RecipientGuid setter. That setter drops
                        // any cached recipient object, so Recipient later binds from this GUID.
                        RecipientGuid = XmlSerializationHelper.ReadGuidAttribute(reader,
                            xmlAttributeRecipientGuid, serializedNS, required);
                
                        // Deserialize log.
                        reader.ReadToDescendant(xmlElementLog);
                        // An empty log element means there was no serializable log when it was
                        // written, so the field goes back to null.
                        if (reader.IsEmptyElement)
                        {
                            log = null;
                        }
                        else
                        {
                            var l = new AdmExecutionLogEntryCollection();
                            // The collection reads its own content from the log element. Where the
                            // reader stops afterwards decides what the next Read lands on.
                            l.ReadXml(reader);
                            log = l;
                        }

                        // Deserialize exception.
                        reader.Read();
                        if (reader.IsEmptyElement)
                        {
                            exception = null;
                        }
                        else
                        {
                            // Steps inside the exception element so the helper reads the base64
                            // content directly.
                            reader.ReadStartElement();
                            object result = XmlSerializationHelper.ReadSerializedObjectAsBase64(reader);
                            // A deserialized object that is not an Exception leaves the field
                            // null, and no error is raised.
                            exception = result as Exception;
                        }
            
                        // Deserialize delivery info.
                        reader.Read();
                        if (reader.IsEmptyElement)
                        {
                            deliveryInfo = null;
                        }
                        else
                        {
                            // A fresh AdmReportDelivery reads the settings, so a non-empty element
                            // always yields this concrete type.
                            var info = new AdmReportDelivery();
                            info.ReadXml(reader);
                            deliveryInfo = info;
                        }

                        reader.Read();
                    }
                }
            }
        }

        private Guid RecipientGuid
        {
            get
            {
                //Return recipient GUID
                if (recipientGuid != Guid.Empty)
                {
                    return recipientGuid;
                }

                //Return recipient GUID if recipient object was explicitly set
                if (Recipient == null)
                {
                    return Guid.Empty;
                }
                else
                {
                    // The recipient must implement IAdmObject here. Any other IAdmTop makes this
                    // cast throw.
                    return ((IAdmObject)Recipient).ObjectInfo.ObjectGuid;
                }
            }
            set
            {
                // Dropping the cached object forces Recipient to bind again from the new GUID.
                // Setting Guid.Empty leaves no recipient at all.
                recipient = null;
                recipientGuid = value;
            }
        }

        private string GetTemplate()
        {
            // Every value other than deliver, including create, uses the create template.
            if (ActionType != ADM_REPORTDOCUMENTACTIONTYPE_ENUM.ADM_REPORTDOCUMENTACTIONTYPE_DELIVER)
            {
                return ActionNameTemplates.ReportDocumentPresentCapitalizedSpecificCreate;
            }

            return ActionNameTemplates.ReportDocumentPresentCapitalizedSpecificDeliver;
        }

        private string GetSpecificDataForOperationName(bool formatForXml)
        {
            switch (ActionType)
            {
                case ADM_REPORTDOCUMENTACTIONTYPE_ENUM.ADM_REPORTDOCUMENTACTIONTYPE_CREATE:
                    // A created document names its recipient.
                    return GetRecipientDisplayName(formatForXml);

                case ADM_REPORTDOCUMENTACTIONTYPE_ENUM.ADM_REPORTDOCUMENTACTIONTYPE_DELIVER:
                    // Deliver with no delivery settings shows the localized "not available" text
                    // instead of a destination.
                    if (deliveryInfo == null)
                    {
                        return Strings.NotAvailable;
                    }

                    string recipientAddress = null;
                    string filesystemPath = null;

                    // The e-mail address is read from the recipient's mail attribute only when
                    // e-mail delivery is enabled.
                    IAdmReportDeliveryEmail email = deliveryInfo.EmailDelivery;
                    if (email != null && email.Enabled)
                    {
                        try
                        {
                            recipientAddress = AdsiHelper.GetAttributeValue<string>(
                                (IAdmObject)Recipient, Daldalio.Adaxes.Ldap.AttributeNames.Mail);
                        }
                        catch (COMException e)
                        {
                            // Only this one error code is swallowed. recipientAddress then stays
                            // null, and the name falls back to the path or the recipient.
                            if (e.ErrorCode != ComHresult.FromWin32(8240))
                            {
                                //Rethrow exception not related to non-existence of mail attribute
                                throw;
                            }
                        }

                        if (!string.IsNullOrEmpty(recipientAddress))
                        {
                            recipientAddress = FormattedMessageUtils.EncloseObjectType(recipientAddress, formatForXml);
                        }
                    }

                    IAdmReportDeliveryFile file = deliveryInfo.FileDelivery;
                    if (file != null && file.Enabled)
                    {                 
                        // The full path is built from the file delivery settings and then enclosed
                        // like an object name for display.
                        filesystemPath = AdmReportDeliveryFile.BuildFullFileName(deliveryInfo.FileDelivery);
                        if (!string.IsNullOrEmpty(filesystemPath))
                        {
                            filesystemPath = FormattedMessageUtils.EncloseObjectType(filesystemPath, formatForXml);
                        }
                    }

                    // Both destinations are joined with the "and" template. For example, an
                    // address and a path give "address and path". If only one is set, that one is
                    // returned. If neither is set, the recipient display name is used.
                    if (!string.IsNullOrEmpty(recipientAddress) && !string.IsNullOrEmpty(filesystemPath))
                    {
                        return string.Format(CultureInfo.CurrentCulture, Strings.AndTemplate, recipientAddress, filesystemPath);
                    }
                    if (!string.IsNullOrEmpty(recipientAddress))
                    {
                        return recipientAddress;
                    }
                    if (!string.IsNullOrEmpty(filesystemPath))
                    {
                        return filesystemPath;
                    }

                    return GetRecipientDisplayName(formatForXml);
            }

            // Action type values outside create and deliver have no specific data.
            return Strings.NotAvailable;
        }

        private void CopyExecutionLog()
        {
            // No stored log means nothing is replayed, and execution goes straight on to the
            // exception check.
            if (log == null)
            {
                return;
            }

            // Entries are raised in stored order and null entries are skipped. Each one goes
            // through the same event path as live execution.
            foreach (IAdmExecutionLogEntry entry in log)
            {
                if (entry != null)
                {
                    OnExecutionEventOccur(new Adsi.ExecutionEventOccurEventArgs(entry));
                }
            }
        }

        private string GetRecipientDisplayName(bool formatForXml)
        {
            IAdmTop recipientObject;
            try
            {
                // Reading Recipient may bind from a GUID and fail. Any failure shows "not
                // available" rather than breaking display text.
                recipientObject = Recipient;
            }
            catch (Exception) //For example COMException, CommonLibrariesException
            {
                return Strings.NotAvailable;
            }
            // The object type name is always included. XML output adds formatted-message markup,
            // while plain text surrounds the name with enclosing symbols instead.
            var options = ObjectNameFormattingOptions.UseObjectTypeName;
            if (formatForXml)
            {
                options |= ObjectNameFormattingOptions.FormattedMessageXml;
            }
            else
            {
                options |= ObjectNameFormattingOptions.SurroundWithEnclosingSymbols;
            }

            string recipientDisplayName = ObjectNameHelper.GetObjectName(
                //NOTE: Forcing 2-parameter ADSI overload, required for client use
                (IADs)recipientObject, options);

            return recipientDisplayName;
        }
    }
}
