/*
 * Exposes the "daldalio.adaxes/reportsSettings" configuration section. It holds two required
 * collections, reports and operating systems, each read through the section's indexer.
 * ReadOnlyInstance is the intended way to reach the section.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	public class ReportsSettingsSection : ConfigurationSection
	{
		/// <summary>
		/// The section path that ReadOnlyInstance looks up.
		/// </summary>
		internal const string SectionName = "daldalio.adaxes/reportsSettings";

        /// <summary>
        /// Get readonly instance of ReportsSettings section.
        /// </summary>
        /// <remarks>
        /// Section implements assembly cache. Do not use <code>ConfigurationManager.GetSection()</code> to get read-only instance.
        /// </remarks>
        public static ReportsSettingsSection ReadOnlyInstance
        {
            // Returns null when the section is not declared, since a cast of null succeeds.
            get { return (ReportsSettingsSection) ConfigurationManager.GetSection(ReportsSettingsSection.SectionName); }
        }

		/// <summary>
		/// Required. With IsDefaultCollection false, the items must sit inside a named reports
		/// element.
		/// </summary>
		[ConfigurationCollection(typeof(ReportElementCollection))]
		[ConfigurationProperty("reports", IsRequired = true, IsDefaultCollection = false)]
		public ReportElementCollection Reports
		{
			get { return (ReportElementCollection)base["reports"]; }
		}

		/// <summary>
		/// Required, and nested under its own operatingSystems element like the reports collection.
		/// </summary>
		[ConfigurationProperty("operatingSystems", IsRequired = true, IsDefaultCollection = false)]
		[ConfigurationCollection(typeof(OperatingSystemElementCollection))]
		public OperatingSystemElementCollection OperatingSystems
		{
			get { return (OperatingSystemElementCollection)base["operatingSystems"]; }
		}
    }
}
