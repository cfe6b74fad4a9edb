/*
 * Holds one scheduled report's settings: an ID, the report, a custom title, report arguments, an
 * output document, delivery settings and a self-scheduled flag. It converts them to and from a
 * compact XML byte array for storage as a property value. ConvertToPropertyValue writes a report
 * element that carries the ID, report ID, title and flag as attributes, followed by
 * reportArguments, document and delivery child elements. Those child elements are always written
 * and are left empty when the matching part is null. InitFromPropertyValue clears the object with
 * Reset, then reads the same layout back in the same order, binding the report by its ID and
 * handing each child element to that part's IXmlSerializable implementation.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Reports.Document;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Search;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;

namespace Daldalio.Adaxes.Reports.Schedule
{
	using Adsi = Daldalio.Adaxes.Interop.Adsi;
	[ComVisible(true)]
	public class AdmScheduledReportData : AdmMarshalByRefObject, Adsi.Reports.Schedule.IAdmScheduledReportData
	{
		#region Constants
		private const string currentXmlVersion = "1.0";
		private const string xmlAttributeObjectId = "objectId";
		private const string xmlAttributeReportId = "reportId";
		private const string xmlAttributeCustomTitle = "customTitle";
		private const string xmlAttributeSelfScheduled = "selfScheduled";
		private const string xmlAttributeDocumentType = "type";
		private const string xmlElementReport = "report";
		private const string xmlElementReportArguments = "reportArguments";
		private const string xmlElementDocument = "document";
		private const string xmlElementDelivery = "delivery";
		/// <summary>
		/// HRESULT passed with the error raised when a report is required for serialization but
		/// none is set.
		/// </summary>
		private const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);
		#endregion Constants

		#region Members
		/// <summary>
		/// Set to a new braced GUID string by the constructor and replaced from the objectId
		/// attribute on deserialization; Reset does not clear it.
		/// </summary>
		string id;
		Adsi.Reports.IAdmReport report;
		string customTitle;
		Adsi.Reports.IAdmReportArguments reportArguments;
		Adsi.Reports.Document.IAdmReportDocument document;
        Adsi.Reports.Schedule.IAdmReportDelivery delivery;
		bool selfScheduled;
		#endregion Members

        #region Constructors
        public AdmScheduledReportData()
        {
            this.id = Guid.NewGuid().ToString("B");
		}
        #endregion Constructors
        
        #region IAdmScheduledReportData Members
        public string ID
		{
			get { return this.id; }
			set	{ this.id = value;	}
		}

		public Adsi.Reports.IAdmReport Report
		{
			get	{ return this.report;	}
			set	{ this.report = value;	}
		}

		public string CustomTitle
		{
			get	{ return this.customTitle;	}
			set	{ this.customTitle = value;	}
		}

		public Adsi.Reports.IAdmReportArguments ReportArguments
		{
			get	{ return this.reportArguments;	}
			set	{ this.reportArguments = value;	}
		}

		public Adsi.Reports.Document.IAdmReportDocument Document
		{
			get	{ return this.document;	}
			set	{ this.document = value; }
		}

		public Adsi.Reports.Schedule.IAdmReportDelivery Delivery
		{
			// Lazily creates an empty AdmReportDelivery, so this getter never returns null and
			// deserialization always has an object to read delivery XML into.
			get	{ return this.delivery ?? (this.delivery = new AdmReportDelivery()); }
			// Null is rejected here; the field is cleared only by Reset, after which the getter
			// creates a new default delivery.
			set { this.delivery = value ?? throw new ArgumentNullException("value");  }
		}

		public bool SelfScheduled
		{
			get
			{
				return this.selfScheduled;
			}
			set
			{
				this.selfScheduled = value;
			}
		}

        /// <summary>
        /// The document is built for the current Report, so Report should be set first; the new
        /// document is returned but not assigned to Document.
        /// </summary>
        public Adsi.Reports.Document.IAdmReportDocument CreateDocument(Adsi.Reports.Document.ADM_REPORTDOCUMENTTYPE_ENUM typeArg)
        {
            return AdmReportDocument.CreateDocument(typeArg, this.Report);
        }
		#endregion IAdmScheduledReportData Members
        
		#region Serialize/Deserialize

        /// <summary>
        /// Fills in the current object with property values. Usually used on the client.
        /// </summary>
        public void InitFromPropertyValue(ClientContext clientContext, bool pipelined, byte[] propertyValue)
        {
            // Reset runs first, so a null or empty value leaves every field except the ID cleared
            // rather than stale.
            this.Reset();
            if(propertyValue == null)
                return;
            if (propertyValue.Length == 0)
                return;

            this.DeserializeReportData(propertyValue, clientContext, pipelined);
        }

        /// <summary>
        /// Serializes report data to a byte array. The array can be used to store data in Adaxes.
        /// </summary>
        public static byte[] ConvertToPropertyValue(Adsi.Reports.Schedule.IAdmScheduledReportData data, bool throwIfNoReport)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            // When throwIfNoReport is false, a missing report does not stop serialization, and the
            // reportId attribute is still written.
            if (data.Report == null && throwIfNoReport)
            {
                throw new DirectoryComException(ReportStrings.ErrorNoReportInScheduleInfo,
                    E_ADS_BAD_PARAMETER);
            }

            using (MemoryStream stream = new MemoryStream())
            {
                // Output is compact UTF-8, and turning CheckCharacters off lets strings containing
                // characters invalid in XML be written without an exception.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.UTF8;
                settings.Indent = false;
                settings.CheckCharacters = false;

                using (XmlWriter xmlWriter = XmlWriter.Create(stream, settings))
                {
                    // Resulting layout: a report element with version, objectId, reportId,
                    // customTitle and selfScheduled attributes, containing reportArguments,
                    // document and delivery elements in that order.
                    xmlWriter.WriteStartElement(xmlElementReport);

                    XmlSerializationHelper.WriteVersionAttribute(xmlWriter, currentXmlVersion);

                    xmlWriter.WriteAttributeString(xmlAttributeObjectId, data.ID);

                    string reportId;
                    if (data.Report == null)
                    {
                        // This would be a weird case, so remember to set Report property.
                        reportId = Guid.Empty.ToString("N");
                    }
                    else
                    {
                        // The pipelined view of the report supplies its ReportId, which the reader
                        // later uses to find the report again.
                        reportId = AdsiHelper.GetPipelined<Adsi.Reports.IAdmReport>(data.Report, false)
                            .ReportId;
                    }

                    xmlWriter.WriteAttributeString(xmlAttributeReportId, reportId);
                    
                    xmlWriter.WriteAttributeString(xmlAttributeCustomTitle, data.CustomTitle);

					XmlSerializationHelper.WriteBoolAttribute(xmlWriter, xmlAttributeSelfScheduled, null,
						data.SelfScheduled);

                    xmlWriter.WriteStartElement(xmlElementReportArguments);
                    // Each part must implement IXmlSerializable; a part of any other type raises
                    // InvalidCastException, and no bytes are returned.
                    if (data.ReportArguments != null)
                    {
                        IXmlSerializable argsSerializer = data.ReportArguments as IXmlSerializable;
                        if (argsSerializer == null)
                        {
                            throw new InvalidCastException(string.Format(
                                CultureInfo.CurrentCulture,
                                ReportStrings.ErrorCantCastReportArgumentsTemplate, typeof(IXmlSerializable)));
                        }
                        argsSerializer.WriteXml(xmlWriter);
                    }
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteStartElement(xmlElementDocument);
                    if (data.Document != null)
                    {
                        IXmlSerializable docSerializer = data.Document as IXmlSerializable;
                        if (docSerializer == null)
                        {
                            throw new InvalidCastException(string.Format(
                                CultureInfo.CurrentCulture,
                                ReportStrings.ErrorCantCastReportDocumentTemplate, typeof(IXmlSerializable)));
                        }
                        // The type attribute is written ahead of the document's own XML because
                        // the reader needs it to choose which document class to create.
                        XmlSerializationHelper.WriteIntAttribute(xmlWriter,
                            xmlAttributeDocumentType, null, (int)data.Document.Type);
                        docSerializer.WriteXml(xmlWriter);
                    }
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteStartElement(xmlElementDelivery);
                    if (data.Delivery != null)
                    {
                        IXmlSerializable deliverySerializer = data.Delivery as IXmlSerializable;
                        if (deliverySerializer == null)
                        {
                            throw new InvalidCastException(string.Format(
                                CultureInfo.CurrentCulture,
                                ReportStrings.ErrorCantCastReportDeliveryTemplate, typeof(IXmlSerializable)));
                        }
                        deliverySerializer.WriteXml(xmlWriter);
                    }
                    xmlWriter.WriteEndElement();

                    // Closes the root element; disposing the writer at the end of the using block
                    // flushes it into the stream before ToArray copies the bytes.
                    xmlWriter.WriteEndElement();
                }

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Expects the layout written by ConvertToPropertyValue and reads it in the same order;
        /// because it runs after Reset, any part absent from the XML stays null.
        /// </summary>
        private void DeserializeReportData(byte[] xmlBytes, ClientContext clientContext, bool pipelined)
        {
            if (xmlBytes == null)
                return;

            if (xmlBytes.Length == 0)
                return;

            using (MemoryStream stream = new MemoryStream(xmlBytes))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.None;
                settings.IgnoreComments = true;
                // Character checking is relaxed to match the writer, which may emit characters
                // that strict checking would reject.
                settings.CheckCharacters = false;

                using (XmlReader xmlReader = XmlReader.Create(stream, settings))
                {
                    // With no report element the method returns and the object keeps its reset
                    // state.
                    if (!xmlReader.ReadToDescendant(xmlElementReport))
                        return;

                    // All four root attributes are read while the reader is still on the report
                    // element, before ReadToFollowing moves it away.
                    this.id = XmlSerializationHelper.ReadStringAttribute(xmlReader, xmlAttributeObjectId, 
                        null, true);

                    string reportId = XmlSerializationHelper.ReadStringAttribute(xmlReader,
                        xmlAttributeReportId, null, true);

                    // If no report with this ID is found, reading stops here, and the title, flag,
                    // arguments, document and delivery keep their reset values.
                    AdmSearchResult found = ReportQueries.FindReportById(reportId, false);
                    if (found == null)
                    {
                        // The report can be deleted.
                        return;
                    }

                    // The report is bound with the caller's client context and pipelined choice;
                    // it must be set before the document is created below.
                    this.report = (Adsi.Reports.IAdmReport)AdmObjectBinder.BindToObject(found,
                        clientContext, pipelined);

                    this.CustomTitle = XmlSerializationHelper.ReadStringAttribute(xmlReader,
                        xmlAttributeCustomTitle, null, true);

                    this.SelfScheduled = XmlSerializationHelper.ReadBoolAttribute(xmlReader,
                        xmlAttributeSelfScheduled, null, true);

                    // Each child element is located with ReadToFollowing, and an empty element is
                    // skipped so that part stays unset.
                    xmlReader.ReadToFollowing(xmlElementReportArguments);
                    if (!xmlReader.IsEmptyElement)
                    {
                        // The arguments are built from the stored report ID string, not from the
                        // bound report object.
                        AdmReportArguments args = new AdmReportArguments(reportId, clientContext);
                        args.ReadXml(xmlReader);
                        this.ReportArguments = args;
                    }

                    xmlReader.ReadToFollowing(xmlElementDocument);
                    if (!xmlReader.IsEmptyElement)
                    {
                        // The stored type is checked against ADM_REPORTDOCUMENTTYPE_ENUM before it
                        // is cast and used to choose the document class.
                        int type = XmlSerializationHelper.ReadIntAttribute(xmlReader,
                            xmlAttributeDocumentType, null, true);
                        ExceptionHelper.ThrowIfValueNotInEnum(typeof(Adsi.Reports.Document.ADM_REPORTDOCUMENTTYPE_ENUM), type);

						AdmReportDocument doc = AdmReportDocument.CreateDocument((Adsi.Reports.Document.ADM_REPORTDOCUMENTTYPE_ENUM)type, this.Report);
						doc.ReadXml(xmlReader);
						this.Document = doc;
                    }

                    xmlReader.ReadToFollowing(xmlElementDelivery);
                    if (!xmlReader.IsEmptyElement)
                    {
                        // Reading the Delivery property here creates a new default delivery
                        // because Reset cleared the field, and the XML is then read into it.
                        IXmlSerializable deliverySerializer = this.Delivery as IXmlSerializable;
                        if (deliverySerializer == null)
                        {
                            throw new InvalidCastException(string.Format(
                                CultureInfo.CurrentCulture,
                                ReportStrings.ErrorCantCastReportDeliveryTemplate, typeof(IXmlSerializable)));
                        }
                        deliverySerializer.ReadXml(xmlReader);
                    }
                }
            }
        }

		/// <summary>
		/// Clears every part except the ID, which deserialization or a caller sets separately.
		/// </summary>
		internal void Reset()
		{
			this.report = null;
			this.reportArguments = null;
			this.customTitle = null;
			this.document = null;
            this.delivery = null;
			this.selfScheduled = false;
		}
		#endregion Serialize/Deserialize
	}
}
