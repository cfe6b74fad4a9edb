using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Configuration element that holds a text shown in the Web interface.
    /// </summary>
    public class TextElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        [ConfigurationProperty("text", IsRequired = false, DefaultValue = "")]
        public string Text
        {
            get { return (string)this["text"]; }
            set { this["text"] = value; }
        }
    }
}
