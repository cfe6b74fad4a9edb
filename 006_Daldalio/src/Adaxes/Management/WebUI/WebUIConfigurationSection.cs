/*
 * Binds a configuration-file section that gives the relative name of the web interface
 * configuration container. CN=WebUI Configuration is used when the attribute is absent.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Management.WebUI
{
    public class WebUIConfigurationSection : ConfigurationSection
    {
        public const string SectionPath = "daldalio.adaxes/webUIConfiguration";


        public static WebUIConfigurationSection Instance
        {
            // Returns null if the section is not declared, because GetSection yields null and the
            // cast passes it through.
            get { return (WebUIConfigurationSection) ConfigurationManager.GetSection(SectionPath); }
        }

        [ConfigurationProperty("webUIConfigurationContainerRdn", DefaultValue = "CN=WebUI Configuration")]
        public string WebUIConfigurationContainerRdn
        {
            get { return (string) this["webUIConfigurationContainerRdn"]; }
            set { this["webUIConfigurationContainerRdn"] = value; }
        }
    }
}
