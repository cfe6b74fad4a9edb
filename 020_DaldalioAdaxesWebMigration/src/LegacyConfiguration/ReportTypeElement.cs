/*
 * Describes a report type: a required id key, a title resource key, a visibility flag, and its
 * subtypes. Together with the subtype and report elements it forms a three-level tree: type,
 * subtype, report.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    public class ReportTypeElement : ConfigurationElement
    {
        [ConfigurationProperty("id", IsRequired = true, IsKey = true)]
        public string Id
        {
            get { return (string)this["id"]; }
            set { this["id"] = value; }
        }

        [ConfigurationProperty("titleResourceKey", IsRequired = true)]
        public string TitleResourceKey
        {
            get { return (string)this["titleResourceKey"]; }
            set { this["titleResourceKey"] = value; }
        }

        [ConfigurationProperty("visible", DefaultValue = true)]
        public bool Visible
        {
            // A null stored value reads as visible (true).
            get { return (bool?)this["visible"] ?? true; }
            set { this["visible"] = value; }
        }

        /// <summary>
        /// As the default collection, subtype elements appear directly inside the report-type tag,
        /// with no wrapper element.
        /// </summary>
        [ConfigurationProperty("", IsRequired = true, IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(ReportSubtypeElementCollection))]
        public ReportSubtypeElementCollection Subtypes
        {
            get { return (ReportSubtypeElementCollection)this[""]; }
        }
    }
}
