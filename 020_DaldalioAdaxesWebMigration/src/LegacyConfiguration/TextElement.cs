using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    /// Legacy configuration element that holds a text, such as a custom password message.
    /// </summary>
    public class TextElement : ConfigurationElement
    {
        [ConfigurationProperty("text", IsRequired = false, DefaultValue = "")]
        public string Text
        {
            get { return (string)this["text"]; }
            set { this["text"] = value; }
        }
    }
}
