/*
 * Configuration section base whose "trace" child element holds tracing settings read from the
 * application config. Enabled defaults to false and FilePath to a literal path string; the getters
 * cast the indexer's object result, and the declared defaults keep those casts valid when an
 * attribute is absent.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Core.Common
{
    public abstract class AppConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("trace")]
        public TraceConfigurationElement Trace
        {
            get
            {
                return (TraceConfigurationElement) this["trace"];
            }
            set
            {
                this["trace"] = value;
            }
        }
    }

    public class TraceConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("enabled", DefaultValue = false)]
        public bool Enabled
        {
            get
            {
                return (bool) this["enabled"];
            }
            set
            {
                this["enabled"] = value;
            }
        }

        [ConfigurationProperty("filePath", DefaultValue = "${basedir}/adaxes.webapp.trace.txt")]
        public string FilePath
        {
            get { return (string) this["filePath"]; }
            set { this["filePath"] = value; }
        }
    }
}
