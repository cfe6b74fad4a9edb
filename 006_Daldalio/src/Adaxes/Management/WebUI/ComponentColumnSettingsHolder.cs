/*
 * Pairs an integer component number with its column settings in a form XmlSerializer can read and
 * write. The number becomes the component attribute, and the settings become a namespaced settings
 * element.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Management.WebUI
{
    public class ComponentColumnSettingsHolder
    {
        private int component;
        private AdmColumnSettings settings;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances while
        /// reading.
        /// </summary>
        public ComponentColumnSettingsHolder()
        {
        }

        public ComponentColumnSettingsHolder(int component, AdmColumnSettings settings)
        {
            this.component = component;
            this.settings = settings;
        }

        [XmlAttribute("component")]
        public int Component
        {
            get { return this.component; }
            set { this.component = value; }
        }

        [XmlElement("settings", Namespace = "http://daldalio.com/adaxes")]
        public AdmColumnSettings Settings
        {
            get { return this.settings; }
            set { this.settings = value; }
        }
    }
}
