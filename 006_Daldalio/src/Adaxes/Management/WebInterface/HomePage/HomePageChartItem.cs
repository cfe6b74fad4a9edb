/*
 * Defines a home page chart item bound to a report, with an id, an enabled flag, a title, a report
 * id and report arguments, plus a collection type for such items. In memory the report arguments
 * are an interface object. In XML they travel as a nested element. When saving,
 * ReportArgumentsElement builds that element from the arguments. When loading, the raw element is
 * kept until AfterDeserialization turns it into arguments through the context and then drops it.
 * Changing ReportId discards the arguments. Setting ReportArguments requires a report id that is
 * already set and that matches the arguments.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Reports;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
    #region HomePageChartItem

    /// <summary>
    /// A chart item whose report arguments must always belong to the report named by ReportId.
    /// </summary>
    public class HomePageChartItem : ConfigurationSettingsContainer
    {
        #region Methods

        #region Public

        public HomePageChartItem()
            : base()
        {
        }

        /// <summary>
        /// Builds an enabled item with default arguments for the report, marked to preload chart
        /// data.
        /// </summary>
        public HomePageChartItem(Guid reportId, bool totalCountChart, string title)
        {
            this.enabled = true;
            this.title = title;
            this.forceUseTotalCountChart = totalCountChart;
            // The "B" format wraps the GUID in braces. ReportArguments compares ids as Guid
            // values, so that check works whatever format is stored.
            this.reportId = reportId.ToString("B");
            var defaultArguments = WebInterfaceCommonConfigHelper.CreateDefaultReportArguments(this.reportId);
            defaultArguments.PreloadDataForChart = true;
            this.reportArguments = defaultArguments;
        }

        #endregion // Public

        #endregion // Methods

        #region Properties

        #region Public

        /// <summary>
        /// GUID.
        /// </summary>
        [XmlAttribute("id")]
        public string Id
        {
            // An id is generated on first read and kept from then on. Serializing an item that has
            // none therefore gives it a stable id.
            get
            {
                if (!this.id.HasValue)
                {
                    this.id = Guid.NewGuid();
                }
                return this.id.Value.ToString("D", CultureInfo.InvariantCulture);
            }
            // Guid.Parse throws on a null or malformed string.
            set { this.id = Guid.Parse(value); }
        }

        /// <summary>
        /// The node is enabled.
        /// </summary>
        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        /// <summary>
        /// Percents should be calculated using total object count. 
        /// </summary>
        [XmlAttribute("forceUseTotalCountChart")]
        public bool ForceUseTotalCountChart
        {
            get { return this.forceUseTotalCountChart; }
            set { this.forceUseTotalCountChart = value; }
        }

        /// <summary>
        /// The key of the node title resource.
        /// </summary>
        [XmlAttribute("title")]
        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        [XmlAttribute("reportId")]
        public string ReportId
        {
            get
            {
                return this.reportId;
            }
            set
            {
                // The comparison ignores case. Assigning the same id in different letter case
                // keeps both the old string and the arguments.
                if (!string.Equals(this.reportId, value, StringComparison.OrdinalIgnoreCase))
                {
                    this.reportId = value;
                    // The existing arguments belonged to the previous report, so they are dropped.
                    this.reportArguments = null;
                }
            }
        }

        [XmlIgnore]
        public Adaxes.Interop.Adsi.Reports.IAdmReportArguments ReportArguments
        {
            get { return this.reportArguments; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                // The report id must be set before arguments can be assigned; otherwise there is
                // nothing to check them against.
                if (string.IsNullOrEmpty(this.reportId))
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ManagementStrings.ErrorPropertyInitBeforeTemplate, nameof(this.ReportId), nameof(this.ReportArguments)));

                // Both ids are parsed as Guid values, so "{…}" and plain hyphenated forms compare
                // equal. A malformed id throws a FormatException here.
                if (new Guid(this.reportId) != new Guid(value.ReportId))
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ManagementStrings.ErrorReportArgsNotForReportTemplate, this.reportId));

                this.reportArguments = value;
            }
        }

        #endregion // Public

        #region Internal

        [XmlElement("reportArgumentsContainer", Namespace = AdaxesXml.NamespaceUri)]
        public XElement ReportArgumentsElement
        {
            get
            {
                // A pending element from loading wins over the in-memory arguments until
                // AfterDeserialization consumes it.
                if (reportArgumentsElement != null)
                {
                    return this.reportArgumentsElement;
                }
                else if (this.reportArguments != null)
                {
                    XElement ret;

                    using (MemoryStream memory = new MemoryStream())
                    {
                        XmlWriterSettings writerSettings = new XmlWriterSettings() { CloseOutput = false, OmitXmlDeclaration = true };
                        using (XmlWriter writer = XmlWriter.Create(memory))
                        {
                            // The arguments are wrapped in a reportArguments element inside the
                            // container element.
                            writer.WriteStartElement("reportArguments", AdaxesXml.NamespaceUri);
                            XmlSerializationHelper.SerializeObject(this.reportArguments, writer, false);
                            writer.WriteEndElement();
                        }
                        // The writer has already been disposed, which flushes it. The stream is
                        // then rewound so XElement.Load reads from its start.
                        memory.Flush();
                        memory.Seek(0, SeekOrigin.Begin);
                        ret = XElement.Load(memory);
                    }

                    return ret;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                this.reportArgumentsElement = value;
            }
        }

        #endregion // Internal

        #endregion // Properties

        #region Methods

        #region Internal

        /// <summary>
        /// Relies on ReportId having been loaded, because the context builds the arguments for that
        /// report. Clearing the element afterwards makes later saves rebuild it from the current
        /// arguments.
        /// </summary>
        internal override void AfterDeserialization(IAfterDeserializationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            base.AfterDeserialization(context);
            if (this.reportArgumentsElement != null)
            {
                this.reportArguments = context.CreateReportArguments(this.ReportId, reportArgumentsElement);
                reportArgumentsElement = null;
            }
        }

        #endregion // Internal

        #endregion // Methods

        #region Fields

        private Guid? id;
        private bool enabled;
        private bool forceUseTotalCountChart;
        private string title;

        private string reportId;
        private Adaxes.Interop.Adsi.Reports.IAdmReportArguments reportArguments;

        /// <summary>
        /// Holds the raw arguments element only between XML loading and AfterDeserialization.
        /// </summary>
        [NonSerialized]
        private XElement reportArgumentsElement;

        #endregion // Fields
    }

    #endregion // HomePageChartItem

    #region HomePageChartItemsCollection

    #region Classes

    /// <summary>
    /// Typed collection of chart items.
    /// </summary>
    public class HomePageChartItemsCollection : SettingsGenericCollection<HomePageChartItem, HomePageChartItem>
    {
        #region Methods

        #region Public

        public HomePageChartItemsCollection()
            : base()
        {
        }

        #endregion // Public

        #endregion // Methods
    }

    #endregion // Classes

    #endregion // HomePageChartItemsCollection
}
