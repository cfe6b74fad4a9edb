/*
 * Presents audit log records selected from a database as a sortable, paged collection and as XML.
 * The constructor turns request parameters into a SearchParams object. Every later count, page or
 * XML query passes that object to the IDBAccessProvider, so PageSize and Sort changes take effect
 * on the next query. Every record handed out gets this object as its DataFetcher, and the Load
 * methods forward to the same provider, which lets a record fetch its execution log and operation
 * types later. ToXml runs XmlSerializer, which reaches WriteXml through IXmlSerializable; the
 * static GetSchema supplies the schema named by XmlSchemaProvider.
 */
using System.Collections.Generic;

using System;

using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Logging
{
    [Serializable]
    [XmlRoot(ElementName = "log", Namespace = XmlSerializationHelper.AdaxesLoggingNs)]
    [XmlSchemaProvider("GetSchema")]
    [ComVisible(true)]
    public partial class AdmLog : AdmMarshalByRefObject, IAdmLog, IXmlSerializable, ILogRecordDataFetcher2
    {
        public AdmLog() { }
        /// <summary>
        /// Both arguments are required, and only these five values are taken from requestParams
        /// into the SearchParams that every query uses.
        /// </summary>
        public AdmLog(IDBAccessProvider accessProvider, LogRequestParams requestParams)
        {
            if (requestParams == null)
                throw new ArgumentNullException("requestParams");

            this.accessProvider = accessProvider ?? throw new ArgumentNullException("accessProvider");

            searchParams = new SearchParams(
                requestParams.TargetObjectGuid,
                requestParams.InitiatorGuid,
                requestParams.StartDateTime,
                requestParams.EndDateTime,
                requestParams.CommandSender
            );
        }

        #region IAdmLog Members

        /// <summary>
        /// Each read runs a count query through the provider with the current search parameters;
        /// the value is not cached.
        /// </summary>
        public int RecordCount
        {
            get { return accessProvider.GetRecordCount(searchParams); }
        }

        public int PageSize
        {
            get { return searchParams.PageSize; }
            set { searchParams.PageSize = value; }
        }

        /// <summary>
        /// Computed by the provider on every read, so it reflects the PageSize and other search
        /// parameters at that moment.
        /// </summary>
        public int PageCount
        {
            get { return accessProvider.GetPageCount(searchParams); } 
        }

        public IAdmSortOptions Sort
        {
            get { return searchParams.Sort; }
            set { searchParams.Sort = value; }
        }

        public IAdmLogRecords GetPage(int index)
        {
            // Valid indexes run from 0 to PageCount - 1, except that 0 is still accepted when
            // PageCount is 0, so an empty log can be asked for its first page. For example,
            // PageCount 3 allows 0 to 2, and PageCount 0 allows only 0.
            int pageCount = PageCount;
            if (pageCount > 0)
                --pageCount;
            if (index < 0 || index > pageCount)
                throw new ArgumentOutOfRangeException("index");

            IList<AdmLogRecord> records = accessProvider.GetRecords(searchParams, index);
            var result = new AdmLogRecords(records.Count);
            foreach (var record in records)
            {
                // Gives the record a way back to the provider through the Load methods below, so
                // data not fetched with the page can be loaded later.
                record.DataFetcher = this;
                result.Add(record);
            }
            return result;
        }

        public IAdmLogRecord GetLogRecord(string logRecordIdArg)
        {
            // The Guid constructor throws for a null or non-GUID string; a null record from the
            // provider is returned as is.
            var rec = accessProvider.GetLogRecord(new Guid(logRecordIdArg));
            if (rec != null)
                rec.DataFetcher = this;
            return rec;
        }

        /// <summary>
        /// The output is indented, and XmlSerializer calls WriteXml for the content, so the XML
        /// holds exactly what WriteXml writes.
        /// </summary>
        public string ToXml()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(AdmLog));
                serializer.Serialize(writer, this);
            }
            return sb.ToString();
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Not supported: the schema is supplied by the static GetSchema that XmlSchemaProvider
        /// names, not by this method.
        /// </summary>
        /// <exception cref="NotSupportedException">Always.</exception>
        public XmlSchema GetSchema()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported: a log is only written to XML (see ToXml). Its records come from the log
        /// database through its access provider, which the XML does not carry.
        /// </summary>
        /// <exception cref="NotSupportedException">Always.</exception>
        public void ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The serializer has already opened the root element; this adds the xsi:type and version
        /// attributes and then one record element per record that qualifies.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");

            XmlSerializationHelper.WriteXsiTypeAttribute(writer,
                new XmlQualifiedName(xsdTypeLog, XmlSerializationHelper.AdaxesLoggingNs));
            XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);

            // Only the records of page index 0 are written, the same set GetPage(0) would return.
            foreach (var record in accessProvider.GetRecords(searchParams, 0))
            {
                // Set before GetExecutionLog is called below, as the record may load that data
                // through this object.
                record.DataFetcher = this;
                // A record with no initiator or no execution log is left out of the XML entirely,
                // since both are written without further checks below.
                if (record.Initiator == null)
                    continue;
                if (record.GetExecutionLog() == null)
                    continue;

                writer.WriteStartElement(tagRecord, XmlSerializationHelper.AdaxesLoggingNs);
                writer.WriteAttributeString(attrTargetObject, record.TargetObjectGuid);
                if (!string.IsNullOrEmpty(record.TargetObjectName))
                    writer.WriteAttributeString(attrTargetObjectName, record.TargetObjectName);
                if (!string.IsNullOrEmpty(record.TargetObjectType))
                    writer.WriteAttributeString(attrTargetObjectType, record.TargetObjectType);
                // The sender, both times and state are always written; the target name and type,
                // the host name and the operation reason only when present.
                writer.WriteAttributeString(attrSender, record.CommandSender);
                if (record.OperationReasonInternal != null)
                {
                    writer.WriteAttributeString(attrOperationReason, record.OperationReasonInternal.Value);
                    if (!string.IsNullOrEmpty(record.OperationReasonInternal.Label))
                        writer.WriteAttributeString(attrOperationReasonLabel, record.OperationReasonInternal.Label);
                }
                // WriteValue formats the DateTime in XML Schema form rather than with the current
                // culture.
                writer.WriteStartAttribute(attrStartTime);
                writer.WriteValue(record.StartTime);
                writer.WriteEndAttribute();
                writer.WriteStartAttribute(attrCompletionTime);
                writer.WriteValue(record.CompletionTime);
                writer.WriteEndAttribute();
                // The state enum is written as its integer value.
                XmlSerializationHelper.WriteIntAttribute(writer, attrState, null, (int)record.State);
                if (!string.IsNullOrEmpty(record.AdaxesServiceHostName))
                    writer.WriteAttributeString(attrAdaxesServiceHostName, record.AdaxesServiceHostName);

                if (record.GetOperationTypes() != null)
                {
                    writer.WriteStartElement(tagOperationTypes, XmlSerializationHelper.AdaxesLoggingNs);
                    // The result is cast to string[], so any other array type throws
                    // InvalidCastException.
                    foreach (var type in (string[])record.GetOperationTypes())
                        writer.WriteElementString(tagType, XmlSerializationHelper.AdaxesLoggingNs, type);
                    writer.WriteEndElement();
                }

                writer.WriteStartElement(tagInitiator, XmlSerializationHelper.AdaxesLoggingNs);
                writer.WriteAttributeString(attrSid, record.Initiator.Sid);
                writer.WriteAttributeString(attrName, record.Initiator.Name);
                writer.WriteAttributeString(attrComputer, record.Initiator.LogonComputer);
                writer.WriteAttributeString(attrAdsPath, record.Initiator.AdsPath);
                writer.WriteAttributeString(attrObjectClass, record.Initiator.ObjectClass);
                writer.WriteEndElement();

                // A null DescriptionXml makes the helper throw. WriteElementString escapes the
                // extracted markup, so it appears as text, not as child elements.
                writer.WriteElementString(tagDescription, XmlSerializationHelper.AdaxesLoggingNs,
                    GetInnerXmlFromDescriptionXml(record.DescriptionXml));

                writer.WriteStartElement(tagExecutionLog, XmlSerializationHelper.AdaxesLoggingNs);
                ((IXmlSerializable)record.GetExecutionLog()).WriteXml(writer);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }

        #endregion

        /// <summary>
        /// Adds both the logging and core schemas to the set and returns the Log type in the
        /// logging namespace, the same name WriteXml puts in xsi:type.
        /// </summary>
        public static System.Xml.XmlQualifiedName GetSchema(System.Xml.Schema.XmlSchemaSet schemas)
        {
            if (schemas == null)
                throw new ArgumentNullException("schemas");

            schemas.Add(XmlSerializationHelper.AdaxesLoggingSchema);
            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return new XmlQualifiedName(xsdTypeLog, XmlSerializationHelper.AdaxesLoggingNs);
        }

        #region ILogRecordDataFetcher Members

        /// <summary>
        /// Invokes method of the same name of underlying database
        /// access provider. Used by client code to access these data on-demand rather than fetch
        /// the data with the rest of the record.
        /// </summary>
        /// <param name="logRecordId">Log record identifier.</param>
        public IAdmExecutionLogEntryCollection LoadExecutionLog(int logRecordId)
        {
            // The cast throws InvalidCastException if the provider does not implement this
            // interface; the same holds for the three forwarding methods below.
            return ((ILogRecordDataFetcher)accessProvider).LoadExecutionLog(logRecordId);
        }

        public string[] LoadOperationTypes(int logRecordId)
        {
            return ((ILogRecordDataFetcher)accessProvider).LoadOperationTypes(logRecordId);
        }

        #endregion

        #region ILogRecordDataFetcher2 Members

        public IAdmExecutionLogEntryCollection LoadExecutionLog(Guid logRecordId)
        {
            return ((ILogRecordDataFetcher2)accessProvider).LoadExecutionLog(logRecordId);
        }

        public string[] LoadOperationTypes(Guid logRecordId)
        {
            return ((ILogRecordDataFetcher2)accessProvider).LoadOperationTypes(logRecordId);
        }

        public void PingILogRecordDataFetcher2()
        {
        }

        #endregion

        #region Private helper methods
        /// <summary>
        /// Returns the content of the description's root element with surrounding line breaks and
        /// leading whitespace removed. For example, "&lt;d&gt;\r\n  text\r\n&lt;/d&gt;" gives "\r\n
        /// text\r\n", then "  text" after the CR/LF trim, then "text".
        /// </summary>
        private static string GetInnerXmlFromDescriptionXml(string descriptionXml)
        {
            if (descriptionXml == null)
                throw new ArgumentNullException("descriptionXml");

            string innerXml;
            using (StringReader sr = new StringReader(descriptionXml))
            using (XmlReader reader = XmlReader.Create(sr))
            {
                // MoveToContent skips any declaration or whitespace to reach the root element, and
                // ReadInnerXml returns its content without the root tags.
                reader.MoveToContent();
                innerXml = reader.ReadInnerXml();
            }

            if (innerXml == null)
                innerXml = string.Empty;
            else
            {
                // Only CR and LF are stripped from both ends; other trailing whitespace stays,
                // while all leading whitespace is removed next.
                innerXml = innerXml.Trim('\x0D', '\x0A');
                innerXml = innerXml.TrimStart();
            }
            return innerXml;
        }
        #endregion

        #region Private data
        private const string tagRecord = "record";
        private const string tagOperationTypes = "operationTypes";
        private const string tagType = "type";
        private const string tagInitiator = "initiator";
        private const string tagDescription = "description";
        private const string tagExecutionLog = "executionLog";
        private const string attrTargetObject = "targetObject";
        private const string attrTargetObjectName = "targetObjectName";
        private const string attrTargetObjectType = "targetObjectType";
        private const string attrSender = "sender";
        private const string attrStartTime = "startTime";
        private const string attrCompletionTime = "completionTime";
        private const string attrState = "state";
        private const string attrSid = "sid";
        private const string attrName = "name";
        private const string attrComputer = "computer";
        private const string attrAdsPath = "adsPath";
        private const string attrObjectClass = "objectClass";
        private const string attrAdaxesServiceHostName = "adaxesServiceHostName";
        private const string attrOperationReason = "operationReason";
        private const string attrOperationReasonLabel = "operationReasonLabel";
        private const string xsdTypeLog = "Log";

        /// <summary>
        /// Written as the version attribute of every log XML document.
        /// </summary>
        private const string currentVersion = "1.0";

        /// <summary>
        /// Stores request parameters for selecting records from the database.
        /// </summary>
        [NonSerialized]
        private SearchParams searchParams;

        /// <summary>
        /// A reference to the database access provider which allows
        /// executing read-only queries against the database. Marked
        /// as non-serializable as the provider is not
        /// expected to be bound to the log instance being transferred 
        /// to/from client side, from server side.
        /// </summary>
        [NonSerialized]
        private IDBAccessProvider accessProvider;
        #endregion
    }
}
