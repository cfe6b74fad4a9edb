/*
 * Holds the home page chart configuration as an XML-serializable container and converts it to and
 * from a transfer object. ToDto walks the stored chart items, converts each item's report
 * arguments, and emits only the items whose report identifier parses as a Guid. FromDto snapshots
 * the current items by Id, clears the collection, then rebuilds it in the DTO's order, reusing a
 * matched item or creating a new one. FromDto converts report arguments against the configuration
 * of the report found by that Id. AddChildContainers exposes the chart collection as a nested
 * container of this one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.HomePage;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Reports;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    [XmlRoot("homepageChartsSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class HomePageChartsSettings : ConfigurationSettingsContainer
    {
        private bool enabled;
        private HomePageChartItemsCollection charts = new HomePageChartItemsCollection();

        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        [XmlArray("charts", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add", Type = typeof(HomePageChartItem))]
        public HomePageChartItemsCollection Charts
        {
            get { return charts; }
            // A null assignment, for example from the XML serializer, is replaced with an empty
            // collection, so ToDto, FromDto and AddChildContainers never see a null Charts.
            set { charts = value ?? new HomePageChartItemsCollection(); }
        }


        public HomePageChartsSettingsDto ToDto()
        {
            int count = Charts.Count;
            var chartItemDtos = new List<HomePageChartItemDto>(count);

            for (int i = 0; i < count; i++)
            {
                HomePageChartItem chartItem = Charts.GetItem(i);
                // If the item has no arguments, or the converter returns null, a default
                // ReportArgumentsDto is used, so every emitted chart DTO carries arguments.
                var reportArguments = (chartItem.ReportArguments != null ? ReportDtoConverter.ToDto(chartItem.ReportArguments, true, ServiceContext.Instance) : null) ?? new ReportArgumentsDto(null, null, null, false, true);

                Guid reportId;
                // Items whose ReportId is not a valid Guid string are dropped without error, so
                // the result can hold fewer charts than Charts.Count.
                if (Guid.TryParse(chartItem.ReportId, out reportId))
                {
                    chartItemDtos.Add(new HomePageChartItemDto
                    {
                        Id = chartItem.Id,
                        Title = chartItem.Title,
                        ReportId = reportId,
                        Enabled = chartItem.Enabled,
                        ReportArguments = reportArguments,
                        ForceUseTotalCountChart = chartItem.ForceUseTotalCountChart,
                    });
                }
            }

            return new HomePageChartsSettingsDto { Enabled = Enabled, Charts = chartItemDtos.ToArray() };
        }

        public void FromDto(HomePageChartsSettingsDto dto)
        {
            // Enabled is always copied, but when dto.Charts is null the stored charts are left
            // exactly as they were.
            Enabled = dto.Enabled;
            if (dto.Charts != null)
            {
                var existingItems = new Dictionary<string, HomePageChartItem>(Charts.Count);
                foreach (HomePageChartItem item in Charts)
                {
                    // Dictionary.Add throws if two stored items share an Id or an Id is null, so
                    // stored Ids are expected to be unique and non-null.
                    existingItems.Add(item.Id, item);
                }

                // Clearing only after the snapshot lets matched items be re-added in the DTO's
                // order, while stored items the DTO no longer names are discarded.
                Charts.Clear();

                foreach (var chartDto in dto.Charts)
                {
                    HomePageChartItem item = null;

                    // An empty or unknown Id falls through to a fresh item from Charts.Create(); a
                    // known Id reuses the stored item with its existing state.
                    if (!string.IsNullOrEmpty(chartDto.Id))
                        existingItems.TryGetValue(chartDto.Id, out item);

                    if (item == null)
                        item = Charts.Create();

                    item.Enabled = chartDto.Enabled;
                    item.Title = chartDto.Title;
                    // The Guid is stored in "D" form, hyphenated 8-4-4-4-12 hex digits, which is
                    // what Guid.TryParse in ToDto reads back.
                    item.ReportId = chartDto.ReportId.ToString("D", CultureInfo.InvariantCulture);
                    item.ForceUseTotalCountChart = chartDto.ForceUseTotalCountChart;
                    // With no arguments in the DTO, or no report found for the Id, the item keeps
                    // whatever ReportArguments it already had.
                    if (chartDto.ReportArguments != null)
                    {
                        AdmSearchResult found = ReportQueries.FindReportById(chartDto.ReportId.ToString("D"));

                        if (found != null)
                        {
                            var report = (IAdmReport)AdmObjectBinder.BindToObject(found);

                            // The arguments are converted against the report's current
                            // configuration, which is why the report must be looked up and bound
                            // first.
                            item.ReportArguments = ReportDtoConverter.FromDto(chartDto.ReportArguments, report.GetConfiguration(), ServiceContext.Instance);
                        }
                    }

                    Charts.Add(item);
                }
            }
        }

        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            if (children == null)
                throw new ArgumentNullException("children");

            base.AddChildContainers(children);
            // The chart collection is registered as a child after the base class's children.
            children.Add(charts);
        }
    }
}
