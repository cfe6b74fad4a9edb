using System;
using System.Globalization;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Reports;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
	/// <summary>
	/// Represents a container with a report on the Home page of Web Interface.
	/// </summary>
	public class ReportHomePageContentItem : HomePageContentItem
	{
		private string reportId;
		private IAdmReportArguments reportArguments;

		private int pageSize;
		[NonSerialized]
		private System.Xml.Linq.XElement reportArgumentsElement;

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportHomePageContentItem"/> class.
		/// </summary>
		public ReportHomePageContentItem()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportHomePageContentItem"/> class.
		/// </summary>
		/// <param name="reportId">Specifies the container report ID.</param>
		/// <param name="enabled">Specifies whether the container is enabled.</param>
		/// <param name="title">Specifies the container header.</param>
		public ReportHomePageContentItem(Guid reportId, bool enabled, string title) : base(enabled, title)
		{
			// Stores the ID in braced form; comparisons elsewhere parse it as a Guid or compare
			// ignoring case, so its format does not matter there.
			this.reportId = reportId.ToString("B");
			// Starts from default arguments for this report so the item is usable without further
			// setup; chart data is not preloaded for the home page.
			AdmReportArguments arguments = WebInterfaceCommonConfigHelper.CreateDefaultReportArguments(this.reportId);
			arguments.PreloadDataForChart = false;
			this.reportArguments = arguments;
		}

		/// <summary>
		/// Gets or sets the ID of the report.
		/// </summary>
		[XmlAttribute("reportId")]
		public string ReportId
		{
			get
			{
				return this.reportId;
			}
			set
			{
				// A changed ID drops the current arguments, because arguments built for one report
				// must never be kept for another. Setting the same ID in different letter case
				// keeps them.
				if (!StringComparer.OrdinalIgnoreCase.Equals(this.reportId, value))
				{
					this.reportId = value;
					this.reportArguments = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the report arguments for the report.
		/// </summary>
		[XmlIgnore]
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
				// ReportId must be set first, because the arguments are checked against it.
				if (string.IsNullOrEmpty(reportId))
				{
					throw new InvalidOperationException(
						String.Format(CultureInfo.CurrentCulture, ManagementStrings.ErrorPropertyInitBeforeTemplate, "ReportId", "ReportArguments"));
				}
				// Compares as Guids so braced and plain forms of the same ID match; a malformed ID
				// on either side throws here.
				if (new Guid(this.reportId) != new Guid(value.ReportId))
				{
					throw new ArgumentException(
						String.Format(CultureInfo.CurrentCulture, ManagementStrings.ErrorReportArgsNotForReportTemplate, reportId));
				}

				this.reportArguments = value;
			}
		}

		/// <summary>
		/// Gets or sets the report page size.
		/// </summary>
		[XmlAttribute("pageSize")]
		public int PageSize
		{
			get
			{
				return this.pageSize;
			}
			set
			{
				this.pageSize = value;
			}
		}

		/// <summary>
		/// Serializes the arguments inside a wrapper element. After loading, the raw element is
		/// held until AfterDeserialization turns it into arguments.
		/// </summary>
		[XmlElement(Namespace = "http://vendor.example/adaxes", ElementName = "reportArgumentsContainer")]
		public System.Xml.Linq.XElement ReportArgumentsElement
		{
			get
			{
				// A raw element loaded from XML takes precedence over building one from the
				// current arguments.
				if (reportArgumentsElement != null)
				{
					return reportArgumentsElement;
				}

				// With no arguments, the element is left out of the XML.
				if (this.reportArguments is null)
				{
					return null;
				}

				System.Xml.Linq.XElement resultNode;
				using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
				{
					using (System.Xml.XmlWriter xmlWriter =
						System.Xml.XmlWriter.Create(stream))
					{
						xmlWriter.WriteStartElement("reportArguments", "http://vendor.example/adaxes");
						XmlSerializationHelper.SerializeObject(this.reportArguments, xmlWriter, false);
						xmlWriter.WriteEndElement();
					}
					// Rewinds the stream after the writer is disposed, so that the written XML is
					// complete before it is read back as an element.
					stream.Flush();
					stream.Seek(0, System.IO.SeekOrigin.Begin);

					resultNode = System.Xml.Linq.XElement.Load(stream);
					return resultNode;
				}
			}
			set
			{
				reportArgumentsElement = value;
			}
		}

		/// <summary>
		/// Gets the type of content.
		/// </summary>
		public override HomePageContentType ContentType
		{
			get { return HomePageContentType.Report; }
		}

		/// <summary>
		/// Represents this content item as a DTO object.
		/// </summary>
		/// <returns>A <see cref="HomePageContentItemDtoBase" /> that represents this content item.</returns>
		public override HomePageContentItemDtoBase ToDto()
		{
			// With no arguments, an empty arguments object is sent instead of null.
			IAdmReportArguments args = this.ReportArguments;
			ReportArgumentsDto argsDto = (args is null) ?
				new ReportArgumentsDto(null, null, null, false, true) :
				ReportDtoConverter.ToDto(args, true, ServiceContext.Instance);

			Guid reportIdGuid;
			// An ID that does not parse yields null rather than a transfer object, so callers must
			// handle a missing result.
			if (!Guid.TryParse(ReportId, out reportIdGuid))
			{
				return null;
			}

			ReportHomePageContentItemDto dto = new ReportHomePageContentItemDto
			{
				Id = this.Id,
				Title = this.Title,
				Enabled = this.Enabled,
				ReportId = reportIdGuid,
				ReportArguments = argsDto,
				ColumnsCustomization = this.ColumnsCustomization.ToDto()
			};
			return dto;
		}

		/// <summary>
		/// Initializes this container from the specified DTO object.
		/// </summary>
		/// <param name="dto"><see cref="HomePageContentItemDtoBase" /> object that represents this container.</param>
		public override void FromDto(HomePageContentItemDtoBase dto)
		{
			base.FromDto(dto);

			var reportDto = (ReportHomePageContentItemDto)dto;
			// The ID setter clears the arguments when the report changes, so the ID must be set
			// before any arguments are assigned below.
			this.ReportId = reportDto.ReportId.ToString("D", CultureInfo.InvariantCulture);

			if (!(reportDto.ReportArguments is null))
			{
				// Arguments are only restored when the report can still be found; otherwise they
				// stay cleared or unchanged.
				var reportSearchResults = ReportQueries.FindReportById(ReportId, false);
				if (reportSearchResults != null)
				{
					var report = (IAdmReport)AdmObjectBinder.BindToObject(reportSearchResults, null, false);
					ReportArguments = ReportDtoConverter.FromDto(reportDto.ReportArguments, report.GetConfiguration(), ServiceContext.Instance);
				}
			}
		}

		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			base.AfterDeserialization(context);

			// Builds the real arguments from the element read from XML, then clears that element
			// so the getter serializes the live arguments again.
			if (this.reportArgumentsElement != null)
			{
				reportArguments = context.CreateReportArguments(ReportId, ReportArgumentsElement);
				this.reportArgumentsElement = null;
			}
		}
	}
}
