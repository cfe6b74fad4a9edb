// A stand-in for Microsoft.Web.Administration (IIS's managed configuration client; no registry serves it),
// written for this project with only the members that 005 calls. IIS is a host these machines lack and is
// not rebuilt: the server's configuration cannot be read here, so ServerManager fails as the real client
// fails where IIS's applicationHost.config is absent.

using System;
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public class ConfigurationSection
    {
        private readonly Dictionary<string, object> attributes =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string attributeName]
        {
            get
            {
                object value;
                attributes.TryGetValue(attributeName, out value);
                return value;
            }
            set { attributes[attributeName] = value; }
        }
    }
}
