/*
 * Extends ComponentElement with two required named collections: report types and operating
 * systems.
 */
using System.Configuration;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    public class ReportsComponentElement : ComponentElement
    {
        /// <summary>
        /// IsDefaultCollection is false, so each collection sits under its own wrapper tag,
        /// "reports" or "operatingSystems", instead of directly in the component tag.
        /// </summary>
        [ConfigurationProperty("reports", IsRequired = true, IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(ReportTypeElementCollection))]
        public ReportTypeElementCollection Reports
        {
            get { return (ReportTypeElementCollection)this["reports"]; }
        }

        [ConfigurationProperty("operatingSystems", IsRequired = true, IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(OperatingSystemElementCollection))]
        public OperatingSystemElementCollection OperatingSystems
        {
            get { return (OperatingSystemElementCollection)this["operatingSystems"]; }
        }
    }
}
