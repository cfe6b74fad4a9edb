// A stand-in for Microsoft.Web.Administration (IIS's managed configuration client; no registry serves it),
// written for this project with only the members that 005 calls. IIS is a host these machines lack and is
// not rebuilt: the server's configuration cannot be read here, so ServerManager fails as the real client
// fails where IIS's applicationHost.config is absent.

using System;
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public class Configuration
    {
        private readonly Dictionary<string, ConfigurationSection> sections =
            new Dictionary<string, ConfigurationSection>(StringComparer.OrdinalIgnoreCase);

        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            string key = sectionPath + "|" + locationPath;
            ConfigurationSection section;
            if (!sections.TryGetValue(key, out section))
            {
                section = new ConfigurationSection();
                sections[key] = section;
            }
            return section;
        }
    }
}
