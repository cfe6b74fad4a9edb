/*
 * Per-user Web UI appearance settings read from and written to XML: culture name, default
 * application state and Execution Log expand mode. Besides the current elements, it also accepts
 * two older ones when reading. startPage holds a page URL that is mapped to an AppState, and
 * doNotShowExecutionLogForSucceededOperation holds a flag that is mapped to an expand mode. Their
 * getters return null, so these elements only feed the newer properties and keep no value of their
 * own. When both an old and a new element set the same property, whichever setter runs last wins.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

namespace Daldalio.Adaxes.Web.Common.UISettings
{
    /// <summary>
    /// Contains appearance settings of the user from the UISettings.xml file.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("uiSettings")]
    public class AuthenticatedWebUISettings
    {
        private string cultureName;
        private AppState defaultState;
        private ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM? executionLogExpandMode;

        public AuthenticatedWebUISettings(string cultureName, AppState defaultState, ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM? executionLogExpandMode)
        {
            this.cultureName = cultureName;
            this.defaultState = defaultState;
            this.executionLogExpandMode = executionLogExpandMode;
        }
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. It starts with no culture,
        /// AppState.Default and no expand mode, and elements found in the file then overwrite these
        /// values.
        /// </summary>
        public AuthenticatedWebUISettings()
        {
            cultureName = null;
            defaultState = AppState.Default;
            executionLogExpandMode = null;
        }

        /// <summary>
        /// The culture of the Web UI of Web server.
        /// </summary>
        [XmlElement("cultureName")]
        [DefaultValue("")]
        public string CultureName { get { return cultureName; } set { cultureName = value; } }
        /// <summary>
        /// Gets or sets the default application state.
        /// </summary>
        [XmlElement("defaultState")]
        public AppState DefaultState { get { return defaultState; } set { defaultState = value; } }
        /// <summary>
        /// Gets or sets the startup state of the Execution Log pane when the Web UI is opened.
        /// </summary>
        [XmlElement("executionLogExpandMode")]
        [DefaultValue((string)null)]
        public ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM? ExecutionLogExpandMode { get { return executionLogExpandMode; } set { executionLogExpandMode = value; } }

        /// <summary>
        /// The getter returns null, so reading back this property never shows the page that was
        /// set. Only the resulting DefaultState keeps the value.
        /// </summary>
        [XmlElement("startPage")]
        [DefaultValue("")]
        public string StartPage
        {
            get
            {
                return null;
            }

            set
            {
                // An empty or null value resets defaultState to AppState.Default without going
                // through the URL mapping.
                if (string.IsNullOrEmpty(value))
                {
                    defaultState = AppState.Default;
                    return;
                }

                // This overwrites any value set through DefaultState, e.g. "~/MyTeam.aspx" gives
                // AppState.MyTeam.
                defaultState = ConvertStateUrlToState(value);
            }
        }

        /// <summary>
        /// Gets or sets the Execution Log pane to be shown when the Web UI is opened up. 
        /// </summary>
        [XmlElement("doNotShowExecutionLogForSucceededOperation")]
        [DefaultValue((string)null)]
        public bool? DoNotShowExecutionLogForSucceededOperation
        {
            get
            {
                return null;
            }

            set
            {
                // A null value leaves ExecutionLogExpandMode untouched. False maps to
                // AdmWebUIAlwaysExpand and true to AdmWebUIAlwaysCollapse.
                if (value.HasValue)
                    ExecutionLogExpandMode = value.Value == false ? ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM.AdmWebUIAlwaysExpand : ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM.AdmWebUIAlwaysCollapse;
            }
        }

        private static AppState ConvertStateUrlToState(string stateUrl)
        {
            // Matching is exact and case-sensitive, query string included, so
            // "~/Approvals.aspx?type=Approvals" gives MyApprovals. A URL such as
            // "~/approvals.aspx", or any URL not listed, falls back to AppState.Default.
            switch (stateUrl)
            {
                case "~/Default.aspx":
                    return AppState.Home;
                case "~/SearchSimple.aspx":
                    return AppState.Search;
                case "~/ViewReport.aspx":
                    return AppState.Reports;
                case "~/BasketPage.aspx":
                    return AppState.Basket;
                case "~/Favorites.aspx":
                    return AppState.MyFavorites;
                case "~/MyProperties.aspx":
                    return AppState.MyProperties;
                case "~/MyTeam.aspx":
                    return AppState.MyTeam;
                case "~/MyDepartment.aspx":
                    return AppState.MyDepartment;
                case "~/MyManagedObjects.aspx":
                    return AppState.MyManagedObjects;
                case "~/Approvals.aspx?type=Approvals":
                    return AppState.MyApprovals;
                case "~/Approvals.aspx?type=Requests":
                    return AppState.MyRequests;
                default:
                    return AppState.Default;
            }
        }
    }
}
