/*
 * Describes one report subtype. It is keyed by its required id, needs a title resource key, has a
 * visibility flag, and holds its reports as its default child collection.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    public class ReportSubtypeElement : ConfigurationElement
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
            // A null in the bag falls back to true, matching the declared default.
            get { return (bool?)this["visible"] ?? true; }
            set { this["visible"] = value; }
        }

        /// <summary>
        /// The empty property name together with IsDefaultCollection lets report entries sit
        /// directly inside this element with no wrapping tag.
        /// </summary>
        [ConfigurationProperty("", IsRequired = true, IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(ReportElementCollection))]
        public ReportElementCollection Reports
        {
            get { return (ReportElementCollection)this[""]; }
        }
    }
}
