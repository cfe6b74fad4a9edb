using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.O365
{
    /// <summary>
    /// Provides the configuration schema for O365 section.
    /// </summary>
    public class DirectoryObjectO365SectionElement : DirectoryObjectSectionElement
	{
		/// <summary>
		/// Gets the section element tag name.
		/// </summary>
		public override string ElementName => "o365Section";

        /// <summary>
        /// Gets whether Edit button in Adaxes Web Interface will be displayed.
        /// </summary>
        [ConfigurationProperty("showEditButton", DefaultValue = true)]
        public bool ShowEditButton
        {
            // Reads as true when the attribute is absent.
            get { return (bool)this["showEditButton"]; }
            set { this["showEditButton"] = value; }
        }

        /// <summary>
        /// Defines the configuration schema for O365 properties.
        /// </summary>
        [ConfigurationProperty("office365Properties")]
        public O365PropertiesElement Office365Properties
        {
            // Stored as the nested "office365Properties" element.
            get { return (O365PropertiesElement)this["office365Properties"]; }
            set { this["office365Properties"] = value; }
        }
    }
}
