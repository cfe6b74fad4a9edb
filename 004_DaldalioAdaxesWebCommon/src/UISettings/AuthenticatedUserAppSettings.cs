/*
 * Holds a user's UI settings as an XML-serializable object under the uiSettings root: culture
 * name, default application state and an optional execution-log expand mode. The parameterless
 * constructor gives the serializer its starting values, and the other constructor sets all three
 * directly. Two extra elements, startPage and doNotShowExecutionLogForSucceededOperation, are
 * accepted only on input. Their getters return null, so nothing is written for them, while their
 * setters convert the value read into DefaultState or the execution-log expand mode.
 */
namespace Daldalio.Adaxes.Web.Common.UISettings
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Web;
    using System.Xml.Serialization;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

    /// <summary>
    /// Represents UI settings of an authenticated user.
    /// </summary>
    [XmlRoot("uiSettings")]
    public class AuthenticatedUserAppSettings 
    {
        private string cultureName; 
        private AppState defaultState;
        private ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM? executionLogExpandMode;

        public AuthenticatedUserAppSettings(string cultureName, AppState defaultState, ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM? executionLogExpandMode)
        {
            this.cultureName = cultureName;
            this.defaultState = defaultState;
            this.executionLogExpandMode = executionLogExpandMode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AuthenticatedUserAppSettings"/> class.
        /// </summary>
        public AuthenticatedUserAppSettings()
        {
            // These are the values that remain when an element is absent on deserialization: no
            // culture, AppState.Default and no expand mode.
            this.cultureName = null;
            this.defaultState = AppState.Default;
            this.executionLogExpandMode = default(System.Nullable<Daldalio.Adaxes.Interop.Adsi.Management.WebUI.ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM>);
        }

        /// <summary>
        /// Gets or sets the name of the culture.
        /// </summary>
        /// <value>The name of the culture.</value>
        [XmlElement("cultureName")]
        [DefaultValue("")]
        public string CultureName
        {
            get { return this.cultureName; }
            set { this.cultureName = value; }
        }

        /// <summary>
        /// Gets or sets defaultState
        /// </summary>
        [XmlElement("defaultState")]
        public AppState DefaultState
        {
            get { return this.defaultState; }
            set { this.defaultState = value; }
        }

        /// <summary>
        /// Gets or sets executionLogExpandMode
        /// </summary>
        [XmlElement("executionLogExpandMode")]
        [DefaultValue(null)]
        public ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM? ExecutionLogExpandMode
        {
            get { return this.executionLogExpandMode; }
            set { this.executionLogExpandMode = value; }
        }

        /// <summary>
        /// If a document holds both defaultState and startPage, whichever element is read later
        /// decides DefaultState, since each setter overwrites it.
        /// </summary>
        [XmlElement("startPage")]
        [DefaultValue("")]
        public string StartPage
        {
            get { return null; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.DefaultState = AppState.Default;
                }
                else
                {
                    // Page paths the converter does not recognise also fall back to
                    // AppState.Default, the same result as an empty value.
                    this.DefaultState = this.ConvertStateUrlToState(value);
                }
            }
        }

        [XmlElement("doNotShowExecutionLogForSucceededOperation")]
        [DefaultValue(null)]
        public bool? DoNotShowExecutionLogForSucceededOperation
        {
            get { return null; }
            set
            {
                // A null value leaves the current expand mode untouched instead of clearing it.
                if (value.HasValue)
                {
                    // False maps to ALWAYSEXPAND and true to NEVEREXPAND; as with startPage, this
                    // can overwrite a value read from executionLogExpandMode, depending on element
                    // order.
                    this.executionLogExpandMode = value.GetValueOrDefault() == false ? ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM.ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ALWAYSEXPAND : ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM.ADM_WEBUI_EXECUTIONLOGEXPANDMODE_NEVEREXPAND;
                }
            }
        }

        /// <summary>
        /// Matches the whole string exactly and case-sensitively, query string included:
        /// "~/Approvals.aspx?type=Requests" gives MyRequests, but "~/approvals.aspx?type=Requests"
        /// or a bare "~/Approvals.aspx" gives AppState.Default.
        /// </summary>
        private AppState ConvertStateUrlToState(string stateUrl)
        {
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
