/*
 * Configuration element exposing a nested trace element, read and written through the base indexer
 * under the key trace.
 */
using System.Configuration;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Directory.Configuration
{
    public class AzureADSettingsConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("trace")]
        public TraceConfigurationElement Trace
        {
            get { return (TraceConfigurationElement)base["trace"]; }
            set { base["trace"] = value; }
        }
    }
}
