/*
 * Holds a read-only summary of one web interface configuration. The identifier, name, display
 * names, priority, enabled flag and type are fixed at construction and exposed through getter-only
 * properties.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Dto
{
    public class WebInterfaceConfigurationInfoDto
    {
        private readonly string id;
        private readonly string name;
        private readonly string displayName;
        private readonly string defaultDisplayName;
        private readonly int priority;
        private readonly bool enabled;
        private readonly WebInterfaceConfigurationType type;

        public WebInterfaceConfigurationInfoDto(
            string id,
            string name,
            string displayName,
            string defaultDisplayName,
            int priority,
            bool enabled,
            WebInterfaceConfigurationType type)
        {
            // Only the name is validated. The other arguments, including id and both display
            // names, are stored exactly as passed, so they may be null or empty.
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            this.id = id;
            this.name = name;
            this.displayName = displayName;
            this.defaultDisplayName = defaultDisplayName;
            this.priority = priority;
            this.enabled = enabled;
            this.type = type;
        }

        public string Id => id;

        public string Name => name;

        public string DisplayName => displayName;

        public string DefaultDisplayName => defaultDisplayName;

        public int Priority => priority;

        public bool Enabled => enabled;

        public WebInterfaceConfigurationType Type => type;
    }
}
