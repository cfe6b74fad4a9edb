using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	/// <summary>
	/// Represents a report chart item on the home page.
	/// </summary>
	public class AdmWebUIHomePageChartItem : AdmWebUIConfigurationSettingsContainer, IAdmWebUIHomePageChartItem
	{
		/// <summary>
		/// Null until first read; the Id getter then assigns a new Guid, so one unsaved item
		/// returns the same id on every read.
		/// </summary>
		private Guid? id = null;
		private bool enabled = false;
		private bool forceUseTotalCountChart = false;
		private string title;
		private string reportId;
		private IAdmReportArguments reportArguments;
		/// <summary>
		/// Holds the raw XML from deserialization until AfterDeserialization turns it into report
		/// arguments.
		/// </summary>
		[NonSerialized]
		private XElement reportArgumentsElement;

		public AdmWebUIHomePageChartItem() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUIHomePageChartItem"/> class.
		/// </summary>
		/// <param name="reportId">Chart report identifier</param>
		/// <param name="totalCountChart">
		/// Use total count type of chart.
		/// </param>
		/// <param name="title">Chart title</param>
		/// <exception cref="ArgumentException">
		/// Report with the specified identifier is
		/// not enabled or supported.
		/// </exception>
		public AdmWebUIHomePageChartItem(Guid reportId, bool totalCountChart, string title)
		{
			this.enabled = true;
			this.title = title;
			this.forceUseTotalCountChart = totalCountChart;

			// The "B" format gives the braced form, e.g. {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
			this.reportId = reportId.ToString("B");

			// Chart items load their data in advance for the chart.
			var args = AdmWebUIConfigurationHelper.CreateDefaultReportArguments(this.reportId); 
			args.PreloadDataForChart = true;
			reportArguments = args;
		}

		[XmlAttribute("id")]
		public string Id
		{
			get
			{
				if (!id.HasValue)
					id = Guid.NewGuid();

				return id.Value.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
			}
			set
			{
				// Guid.Parse throws on null or malformed text, so a bad "id" attribute fails
				// deserialization.
				id = Guid.Parse(value);
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether the home page report item
		/// is enabled.
		/// </summary>
		/// <value>
		/// True if the home page report item is enabled, false otherwise.
		/// </value>
		[XmlAttribute("enabled")]
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to use chart as total count.
		/// </summary>
		/// <value>
		/// True if this report will be used as a total count chart.
		/// Only one total count chart can be enabled per home page.
		/// </value>
		[XmlAttribute("forceUseTotalCountChart")]
		public bool ForceUseTotalCountChart
		{
			get { return forceUseTotalCountChart; }
			set { forceUseTotalCountChart = value; }
		}

		[XmlAttribute("title")]
		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
			}
		}

		[XmlAttribute("reportId")]
		public string ReportId
		{
			get { return reportId; }
			set
			{
				// Compared ignoring case so that changing only the letter case keeps the
				// arguments. Any other change drops them, since they belong to the old report.
				if (!StringComparer.OrdinalIgnoreCase.Equals(reportId, value))
				{
					reportId = value;
					reportArguments = null;
				}
			}
		}

		[XmlIgnore] // in deserialization we use ReportArgumentsElement (XElement)
		public IAdmReportArguments ReportArguments
		{
			get
			{
				return reportArguments;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// ReportId has to be set first, because the arguments are checked against it.
				if (string.IsNullOrEmpty(reportId))
				{
					throw new InvalidOperationException(string.Format(
						System.Globalization.CultureInfo.CurrentCulture,
						ManagementStrings.ErrorPropertyInitBeforeTemplate,
						"ReportId", "ReportArguments"));
				}

				// Compared as Guids, so brace and case differences between the two strings do not
				// matter. A string that is not a Guid throws FormatException.
				if (new Guid(reportId) != new Guid(value.ReportId))
				{
					throw new ArgumentException(string.Format(
						System.Globalization.CultureInfo.CurrentCulture,
						ManagementStrings.ErrorReportArgsNotForReportTemplate,
						new[] { reportId }));
				}

				this.reportArguments = value;
			}
		}

		/// <summary>
		/// ReportId has already been read from its attribute by this point, so the stored element
		/// can be turned into arguments for that report.
		/// </summary>
		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			base.AfterDeserialization(context);

			if (reportArgumentsElement != null)
			{
				reportArguments = context.CreateReportArguments(ReportId, reportArgumentsElement);
				// Cleared so the ReportArgumentsElement getter serializes the live arguments from
				// now on instead of the stale XML.
				reportArgumentsElement = null;
			}
		}

		[XmlElement("reportArgumentsContainer", Namespace = "http://daldalio.com/adaxes")]
		public XElement ReportArgumentsElement
		{
			// Any pending deserialized element takes priority over the current arguments.
			get
			{
				if (reportArgumentsElement != null)
				{
					return reportArgumentsElement;
				}

				XElement result;
				if (reportArguments != null)
				{
					using (var memoryStream = new System.IO.MemoryStream())
					{
						var writerSettings = new System.Xml.XmlWriterSettings();
						writerSettings.CloseOutput = false;
						writerSettings.OmitXmlDeclaration = true;
						// The writer is made without writerSettings, so those settings have no
						// effect. Disposing the writer flushes it before the stream is read back.
						using (System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(memoryStream))
						{
							xmlWriter.WriteStartElement("reportArguments", "http://daldalio.com/adaxes");
							XmlSerializationHelper.SerializeObject(reportArguments, xmlWriter, false);
							xmlWriter.WriteEndElement();
						}

						memoryStream.Flush();
						// Rewound so XElement.Load reads from the start of what was just written.
						memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
						result = XElement.Load(memoryStream);
					}
				}
				else
				{
					return null;
				}

				return result;
			}
			set
			{
				reportArgumentsElement = value;
			}
		}
	}
}
