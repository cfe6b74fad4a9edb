using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.BruteForceProtection
{
    /// <summary>
    /// Base configuration webinterface.config element for brue-force protectionj
    /// </summary>
    public class BruteForceProtectionStepElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets a value indicating whether Brute-Force protection sittings
        /// is enabled or disabled for current ConfigurationElement.
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = false)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }

        /// <summary>
        /// Gets or sets the invalid attemps count.
        /// </summary>
        [ConfigurationProperty("attemptCount", DefaultValue = 0)]
        public int AttemptCount
        {
            // A value of 0 is the default when the attribute is absent; the containing element
            // sets its own defaults for each step.
            get { return (int)this["attemptCount"]; }
            set { this["attemptCount"] = value; }
        }
    }
}
