/*
 * Defines the XML-serializable shapes of a signed-in user's stored UI preferences and a container
 * pairing them. Web-interface settings (culture, start state, execution log expand mode) serialize
 * under a uiSettings root. The expand mode travels as text, and an older boolean element is still
 * accepted on read. Theme settings serialize under a userSettings root as two integer attributes.
 * The container itself is never serialized; each half is written and read separately.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Web.Common.UISettings
{
    /// <summary>
    /// Per-web-interface preferences. The nullable expand mode is not serialized directly but
    /// through ExpandModeInternal and the legacy boolean property.
    /// </summary>
    [XmlRoot("uiSettings")]
    public class AuthenticatedWebInterfaceSettings
    {
        private string cultureName;
        private AppState defaultState;
        private ExecutionLogExpandMode? expandMode;

        public AuthenticatedWebInterfaceSettings(
            string cultureName,
            AppState defaultState,
            ExecutionLogExpandMode? expandMode)
        {
            this.cultureName = cultureName;
            this.defaultState = defaultState;
            this.expandMode = expandMode;
        }

        /// <summary>
        /// Parameterless constructor required by XmlSerializer. It is also used as the default when
        /// nothing usable is stored: culture null, AppState.Default, and no expand mode.
        /// </summary>
        public AuthenticatedWebInterfaceSettings()
        {
            this.cultureName = null;
            this.defaultState = AppState.Default;
            this.expandMode = null;
        }

        /// <summary>
        /// Current UI culture. Can be 'empty string' meaning that it
        /// is unknown exactly what culture is being used.
        /// </summary>
        [XmlElement("cultureName")]
        [DefaultValue("")]
        public string CultureName
        {
            get { return cultureName; }
            set { cultureName = value; }
        }

        [XmlElement("defaultState")]
        public AppState DefaultState
        {
            get { return defaultState; }
            set { defaultState = value; }
        }

        /// <summary>
        /// Excluded from XML; ExpandModeInternal carries this value instead.
        /// </summary>
        [XmlIgnore]
        public ExecutionLogExpandMode? ExpandMode
        {
            get { return expandMode; }
            set { expandMode = value; }
        }

        /// <summary>
        /// Read-only compatibility input: the getter always returns null, so with
        /// DefaultValue(null) the element is never written, but a stored value still sets the
        /// expand mode. False maps to Always, true to ErrorOrWarning.
        /// </summary>
        [XmlElement("doNotShowExecutionLogForSucceededOperation")]
        [DefaultValue(null)]
        public bool? DoNotShowExecutionLogForSucceededOperation
        {
            get { return null; }
            set
            {
                if (value != null)
                    expandMode = value == false
                        ? ExecutionLogExpandMode.Always
                        : ExecutionLogExpandMode.ErrorOrWarning;
            }
        }

        /// <summary>
        /// Text form of the expand mode used in XML. A null mode writes an empty element, because
        /// Nullable.ToString returns an empty string, and an empty element reads back as null.
        /// ErrorOrWarning, for example, writes "ErrorOrWarning" and parses back to the same member.
        /// </summary>
        [XmlElement("executionLogExpandMode")]
        public string ExpandModeInternal
        {
            get { return this.expandMode.ToString(); }
            set
            {
                this.expandMode = string.IsNullOrEmpty(value)
                    ? (ExecutionLogExpandMode?)null
                    : ParseExpandMode(value);
            }
        }

        /// <summary>
        /// Accepts enum member names and the ADM_WEBUI_EXECUTIONLOGEXPANDMODE_* strings. Anything
        /// else, including null or empty, falls back to Always; the caller keeps a stored empty
        /// value as a null mode.
        /// </summary>
        private static ExecutionLogExpandMode ParseExpandMode(string strExpandMode)
        {
            ExecutionLogExpandMode enumValue;

            // Enum.TryParse also accepts numeric text; "1", for example, parses to the member with
            // value 1, even when no member has that value.
            if (Enum.TryParse(strExpandMode, out enumValue))
            {
                return enumValue;
            }

            switch (strExpandMode)
            {
                case "ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ALWAYS":
                    return ExecutionLogExpandMode.Always;
                case "ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ERRORWARNING":
                    return ExecutionLogExpandMode.ErrorOrWarning;
                case "ADM_WEBUI_EXECUTIONLOGEXPANDMODE_NEVER":
                    return ExecutionLogExpandMode.Never;
                // Any unrecognised text maps to Always.
                default: return ExecutionLogExpandMode.Always;
            }
        }
    }

    /// <summary>
    /// Per-user theme choices for the application and the configurator, each stored as an integer
    /// attribute.
    /// </summary>
    [XmlRoot("userSettings")]
    public class AuthenticatedUserSettings
    {
        private ADM_THEMING_MODE_ENUM appTheme;
        private ADM_THEMING_MODE_ENUM configTheme;

        public AuthenticatedUserSettings(
            ADM_THEMING_MODE_ENUM appTheme,
            ADM_THEMING_MODE_ENUM configTheme)
        {
            this.appTheme = appTheme;
            this.configTheme = configTheme;
        }

        public AuthenticatedUserSettings()
        {
            // default(ADM_THEMING_MODE_ENUM) is the enum member with value 0.
            this.appTheme = default(ADM_THEMING_MODE_ENUM);
            this.configTheme = default(ADM_THEMING_MODE_ENUM);
        }

        /// <summary>
        /// Enum-typed views excluded from XML; the Int32 properties below carry the same values.
        /// </summary>
        [XmlIgnore]
        public ADM_THEMING_MODE_ENUM AppTheme
        {
            get { return appTheme; }
            set { appTheme = value; }
        }

        [XmlIgnore]
        public ADM_THEMING_MODE_ENUM ConfigTheme
        {
            get { return configTheme; }
            set { configTheme = value; }
        }

        [XmlAttribute("appTheme")]
        public Int32 AppThemeSerialized
        {
            get { return (Int32)appTheme; }
            // The cast keeps any integer as is, so a stored number with no matching member
            // survives a read and write unchanged.
            set { appTheme = (ADM_THEMING_MODE_ENUM)value; }
        }

        [XmlAttribute("configTheme")]
        public Int32 ConfigThemeSerialized
        {
            get { return (Int32)configTheme; }
            set { configTheme = (ADM_THEMING_MODE_ENUM)value; }
        }
    }

    /// <summary>
    /// Pairs the two settings halves for callers. The persistence code serializes each half
    /// separately into its own property.
    /// </summary>
    public class AuthenticatedUserUISettings
    {
        private AuthenticatedWebInterfaceSettings webUiSettings;
        private AuthenticatedUserSettings userSettings;

        public AuthenticatedUserUISettings(
            AuthenticatedWebInterfaceSettings webUiSettings,
            AuthenticatedUserSettings userSettings)
        {
            this.webUiSettings = webUiSettings;
            this.userSettings = userSettings;
        }

        public AuthenticatedWebInterfaceSettings WebUiSettings
        {
            get { return webUiSettings; }
            set { webUiSettings = value; }
        }

        public AuthenticatedUserSettings UserSettings
        {
            get { return userSettings; }
            set { userSettings = value; }
        }
    }
}
