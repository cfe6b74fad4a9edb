using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    /// <summary>
    /// Represents a container for reports-related configuration settings.
    /// </summary>
    [XmlRoot("reportsSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class ReportsSettings : ConfigurationSettingsContainer
    {
        private bool showOverviewsEnabled;
        private bool showReportsEnabled;
        private bool showScheduledReportsEnabled;
        private bool showRecentlyViewedReportsEnabled;
        private bool selfSchedulingOfReportsEnabled;
        private bool pinningOfReportsEnabled;
        /// <summary>
        /// The visibility modes are stored in XML as their integer values through the *Internal
        /// properties. The enum-typed properties are XmlIgnore.
        /// </summary>
        private ReportVisibilityMode overviewVisibilityMode;
        private ReportVisibilityMode reportsVisibilityMode;
        private string[] specificOverviews;
        private string[] specificReports;

        /// <summary>
        /// Gets or sets whether overviews group is enabled.
        /// </summary>
        [XmlAttribute("showOverviewsEnabled")]
        public bool ShowOverviewsEnabled
        {
            get => showOverviewsEnabled;
            set => showOverviewsEnabled = value;
        }

        /// <summary>
        /// Gets or sets whether overviews group is shown in Reports tab.
        /// </summary>
        [XmlIgnore]
        public ReportVisibilityMode OverviewVisibilityMode
        {
            get => overviewVisibilityMode;
            set => overviewVisibilityMode = value;
        }

        /// <summary>
        /// Gets or sets the collection of specific overviews.
        /// </summary>
        /// <remarks>
        /// If the array contains null or empty string items, they will be ignored.
        /// </remarks>
        [XmlArray("specificOverviews", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add", typeof(string))]
        public string[] SpecificOverviews
        {
            // The getter returns a copy, so changes to the returned array do not affect the stored
            // list. When nothing is set, it returns an empty array rather than null.
            get => specificOverviews == null ? Array.Empty<string>() : ((string[])specificOverviews.Clone());
            // Duplicates are removed before empties. For example, {"a", "a", "", null} becomes
            // {"a"}, keeping first-occurrence order.
            set => specificOverviews = value == null ? null : value.Distinct().Where(item => !string.IsNullOrEmpty(item)).ToArray();
        }

        /// <summary>
        /// Gets or sets whether reports group is enabled.
        /// </summary>
        [XmlAttribute("showReportsEnabled")]
        public bool ShowReportsEnabled
        {
            get => showReportsEnabled;
            set => showReportsEnabled = value;
        }

        ///<summary>
        ///Gets or sets the collection of specific reports.
        ///</summary>
        ///<remarks>
        ///If the array contains null or empty string items, they will be ignored.
        ///</remarks>
        [XmlArray("specificReports", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add", typeof(string))]
        public string[] SpecificReports
        {
            get => specificReports == null ? Array.Empty<string>() : ((string[])specificReports.Clone());
            set => specificReports = value == null ? null : value.Distinct().Where(item => !string.IsNullOrEmpty(item)).ToArray();
        }

        /// <summary>
        /// Gets or sets whether reports group is shown in Reports tab.
        /// </summary>
        [XmlIgnore]
        public ReportVisibilityMode ReportsVisibilityMode
        {
            get => reportsVisibilityMode;
            set => reportsVisibilityMode = value;
        }

        /// <summary>
        /// Gets or sets whether scheduled reports group is enabled.
        /// </summary>
        [XmlAttribute("showScheduledReportsEnabled")]
        public bool ShowScheduledReportsEnabled
        {
            get => showScheduledReportsEnabled;
            set => showScheduledReportsEnabled = value;
        }

        /// <summary>
        /// Gets or sets whether recently viewed reports group is enabled.
        /// </summary>
        [XmlAttribute("showRecentlyViewedReportsEnabled")]
        public bool ShowRecentlyViewedReportsEnabled
        {
            get => showRecentlyViewedReportsEnabled;
            set => showRecentlyViewedReportsEnabled = value;
        }

        /// <summary>
        /// Gets or sets whether self scheduling of reports is enabled.
        /// </summary>
        [XmlAttribute("selfSchedulingOfReportsEnabled")]
        public bool SelfSchedulingOfReportsEnabled
        {
            get => selfSchedulingOfReportsEnabled;
            set => selfSchedulingOfReportsEnabled = value;
        }

        /// <summary>
        /// Gets or sets whether pinning of reports is enabled.
        /// </summary>
        [XmlAttribute("pinningOfReportsEnabled")]
        public bool PinningOfReportsEnabled
        {
            get => pinningOfReportsEnabled;
            set => pinningOfReportsEnabled = value;
        }

        /// <summary>
        /// Gets or sets internal representation of overviews. 
        /// This member is intended only for Serializer, so do not use it, unless you need to.
        /// </summary>
        [XmlAttribute("overviewVisibilityMode")]
        public int OverviewVisibilityModeInternal
        {
            get => (int)overviewVisibilityMode;
            // The integer is cast to the enum without range checking. An unknown number from the
            // XML is kept as is.
            set => overviewVisibilityMode = (ReportVisibilityMode)value;
        }

        /// <summary>
        /// Gets or sets internal representation of reports group. 
        /// This member is intended only for Serializer, so do not use it, unless you need to.
        /// </summary>
        [XmlAttribute("reportsVisibilityMode")]
        public int ReportsVisibilityModeInternal
        {
            get => (int)reportsVisibilityMode;
            set => reportsVisibilityMode = (ReportVisibilityMode)value;
        }

        /// <summary>
        /// Creates a DTO (Data Transfer Object) object.
        /// </summary>
        public ReportsSettingsDto ToDto()
        {
            return new ReportsSettingsDto
            {
                Overviews = ShowOverviewsEnabled,
                OverviewsMode = OverviewVisibilityMode,
                SpecificOverviews = SpecificOverviews != null ?
                    Array.ConvertAll(SpecificOverviews, id => new Guid(id)) : [],
                Reports = ShowReportsEnabled,
                ReportsMode = ReportsVisibilityMode,
                SpecificReports = SpecificReports != null ?
                    Array.ConvertAll(SpecificReports, id => new Guid(id)) : [],
                ScheduledReports = ShowScheduledReportsEnabled,
                RecentReports = ShowRecentlyViewedReportsEnabled,
                SelfScheduling = SelfSchedulingOfReportsEnabled,
                PinnedReports = PinningOfReportsEnabled
            };
        }

        /// <summary>
        /// Populates this instance from a <see cref="ReportsSettingsDto"/> object.
        /// </summary>
        public void FromDto(ReportsSettingsDto dto)
        {
            ShowOverviewsEnabled = dto.Overviews;
            ShowReportsEnabled = dto.Reports;
            ShowScheduledReportsEnabled = dto.ScheduledReports;
            ShowRecentlyViewedReportsEnabled = dto.RecentReports;
            SelfSchedulingOfReportsEnabled = dto.SelfScheduling;
            PinningOfReportsEnabled = dto.PinnedReports;

            // The modes are nullable in the DTO. Null keeps the current mode rather than resetting
            // it.
            if (dto.OverviewsMode != null)
                OverviewVisibilityMode = (ReportVisibilityMode)dto.OverviewsMode;

            if (dto.ReportsMode != null)
                ReportsVisibilityMode = (ReportVisibilityMode)dto.ReportsMode;

            // A null list keeps the current specific overviews. An empty array clears them.
            if (dto.SpecificOverviews != null)
            {
                string[] items = new string[dto.SpecificOverviews.Length];
                for (int i = 0; i < dto.SpecificOverviews.Length; ++i)
                    items[i] = dto.SpecificOverviews[i].ToString();

                SpecificOverviews = items;
            }

            if (dto.SpecificReports != null)
            {
                string[] items = new string[dto.SpecificReports.Length];
                for (int i = 0; i < dto.SpecificReports.Length; ++i)
                    items[i] = dto.SpecificReports[i].ToString();

                SpecificReports = items;
            }
        }

        /// <summary>
        /// Adds sub-items.
        /// Derived classes must override this method to add sub-items.
        /// </summary>
        /// <param name="children">Collection of child items.</param>
        /// <remarks>
        /// Unlike simple properties, sub-items are not supposed
        /// to already have values.
        /// </remarks>
        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
        {
            if (children == null)
                throw new ArgumentNullException(nameof(children));

            base.AddChildContainers(children);
        }
    }
}
