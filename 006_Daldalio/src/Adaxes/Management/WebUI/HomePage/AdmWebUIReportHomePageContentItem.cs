/*
 * Home page content item that shows a report, keeping the report identifier, its arguments and a
 * page size. Arguments must belong to the same report as ReportId, and changing ReportId drops
 * them. In XML the arguments travel as an element. The getter serializes them on demand. On load,
 * the raw element is held until AfterDeserialization turns it into argument objects through the
 * context.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Reports;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	public class AdmWebUIReportHomePageContentItem : AdmWebUIHomePageContentItem, IAdmWebUIReportHomePageContentItem
	{
		private string reportId;
		private IAdmReportArguments reportArguments;
		private int pageSize;

		/// <summary>
		/// Raw XML received by the ReportArgumentsElement setter, waiting for conversion in
		/// AfterDeserialization.
		/// </summary>
		[NonSerialized]
		private XElement reportArgumentsElement;
		public AdmWebUIReportHomePageContentItem()
		{
		}


		public AdmWebUIReportHomePageContentItem(Guid reportId, bool enabled, string title)
			: base(enabled, title)
		{
			// The report GUID is stored in braced form. The default arguments created for it have
			// chart data preloading turned off.
			this.reportId = reportId.ToString("B");
			AdmReportArguments reportArgs = AdmWebUIConfigurationHelper.CreateDefaultReportArguments(this.reportId);
			reportArgs.PreloadDataForChart = false;
			reportArguments = reportArgs;
		}


		[XmlAttribute("reportId")]
		public string ReportId
		{
			get { return reportId; }
			set
			{
				// Only a different identifier, compared case-insensitively, replaces the value and
				// discards the arguments built for the previous report. A change in case alone
				// keeps the old text and arguments.
				if (!StringComparer.OrdinalIgnoreCase.Equals(reportId, value))
				{
					reportId = value;
					reportArguments = null;
				}
			}
		}


		[XmlIgnore]
		public IAdmReportArguments ReportArguments
		{
			get { return reportArguments; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// ReportId must be set first. Both identifiers are parsed as GUIDs, so different
				// text formats of the same GUID match, and unparsable text throws FormatException
				// from the Guid constructor.
				if (string.IsNullOrEmpty(reportId))
				{
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.ManagementStrings.ErrorPropertyInitBeforeTemplate, "ReportId", "ReportArguments"));
				}
				if (new Guid(reportId) != new Guid(value.ReportId))
				{
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.ManagementStrings.ErrorReportArgsNotForReportTemplate, reportId));
				}
				reportArguments = value;
			}
		}


		[XmlAttribute("pageSize")]
		public int PageSize
		{
			get { return pageSize; }
			set { pageSize = value; }
		}


		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			base.AfterDeserialization(context);
			// Converts the element for the ReportId set during deserialization. Clearing the field
			// makes the getter serialize the live arguments from then on.
			if (reportArgumentsElement != null)
			{
				reportArguments = context.CreateReportArguments(ReportId, ReportArgumentsElement);
				reportArgumentsElement = null;
			}
		}


		public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
		{
			get { return ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENT_REPORT; }
		}


		[XmlElement("reportArgumentsContainer", Namespace = "http://daldalio.example/adaxes")]
		public XElement ReportArgumentsElement
		{
			get
			{
				// A pending deserialized element is returned as it is; otherwise the current
				// arguments are serialized inside a reportArguments element.
				if (reportArgumentsElement != null)
				{
					return reportArgumentsElement;
				}
				if (reportArguments != null)
				{
					using (var ms = new System.IO.MemoryStream())
					{
						// CloseOutput is false, so disposing the writer flushes it but leaves the
						// memory stream open for rewinding and loading.
						using (XmlWriter xmlWriter = XmlWriter.Create(ms, new XmlWriterSettings { CloseOutput = false, OmitXmlDeclaration = true }))
						{
							xmlWriter.WriteStartElement("reportArguments", "http://daldalio.example/adaxes");
							XmlSerializationHelper.SerializeObject(reportArguments, xmlWriter, false);
							xmlWriter.WriteEndElement();
						}
						ms.Flush();
						ms.Seek(0, System.IO.SeekOrigin.Begin);
						return XElement.Load(ms);
					}
				}
				return null;
			}
			set { reportArgumentsElement = value; }
		}
	}
}
