/*
 * Immutable request and response shapes for the settings endpoints. The app model flattens
 * culture, default state, expand mode and application theme from both stored halves. The
 * configurator model carries only the configurator theme. Values are fixed at construction and
 * exposed read-only.
 */
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Web.Common.UISettings
{
    /// <summary>
    /// Combines fields from the web-interface half (culture, state, expand mode) with the
    /// application theme from the user half.
    /// </summary>
    public class AuthenticatedUserAppSettingsModel
    {
        private readonly string cultureName;
        private readonly AppState defaultState;
        private readonly ExecutionLogExpandMode? expandMode;
        private readonly ADM_THEMING_MODE_ENUM theme;

        public AuthenticatedUserAppSettingsModel(
            string cultureName,
            AppState defaultState,
            ExecutionLogExpandMode? expandMode,
            ADM_THEMING_MODE_ENUM theme)
        {
            this.cultureName = cultureName;
            this.defaultState = defaultState;
            this.expandMode = expandMode;
            this.theme = theme;
        }

        public string CultureName
        {
            get { return this.cultureName; }
        }

        public AppState DefaultState
        {
            get { return this.defaultState; }
        }

        public ExecutionLogExpandMode? ExpandMode
        {
            get { return this.expandMode; }
        }

        public ADM_THEMING_MODE_ENUM Theme
        {
            get { return this.theme; }
        }
    }

    /// <summary>
    /// Carries only the configurator theme from the user settings half.
    /// </summary>
    public class AuthenticatedUserConfigSettingsModel
    {
        private readonly ADM_THEMING_MODE_ENUM theme;

        public AuthenticatedUserConfigSettingsModel(ADM_THEMING_MODE_ENUM theme)
        {
            this.theme = theme;
        }

        public ADM_THEMING_MODE_ENUM Theme
        {
            get { return this.theme; }
        }
    }
}
