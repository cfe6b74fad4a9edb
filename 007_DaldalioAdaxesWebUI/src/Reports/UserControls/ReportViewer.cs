namespace Daldalio.Adaxes.Web.UI.Reports.UserControls
{
    using System;
    using System.Collections.Specialized;
    using System.Configuration;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using Common = Daldalio.Adaxes.Web.UI.Common;
    using ReportsResources = Daldalio.Adaxes.Web.UI.Resources.ReportsEmbeddedStrings;

    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Common.Controls.GridView;
    using Daldalio.Adaxes.Web.Common.Pages;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    using Daldalio.Adaxes.Web.UI.Common.Pages;
    using Daldalio.Adaxes.Web.UI.Common.UserControls;
    using Daldalio.Adaxes.Web.Utils;
    using Button = Daldalio.Adaxes.Web.UI.Common.Controls.Button;
    using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
    using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
    using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
    using UpdatePanel = Daldalio.Adaxes.Web.UI.Common.Controls.UpdatePanel;

    /// <summary>
    /// Provides methods for manipulating report viewer.
    /// </summary>
    [Common.ClientScriptReference(ScriptFilePath = "~/ClientSide/Reports/ReportViewer.js")]
    [Common.ClientScriptComponentType("Daldalio.Adaxes.ReportViewer")]
    public class ReportViewer : ScriptUserControlBase, IQueryStringStateClient
    {
        /// <summary>
        /// The validation group of the generate button.
        /// </summary>
        public const string GenerateButtonValidationGroup = "Generate";

        /// <summary>
        /// The report, with which the report observer is currently working.
        /// </summary>
        private IReport report;

        /// <summary>
        /// Identifies the report, with which the report observer is currently working.
        /// </summary>
        private string reportKey;

        /// <summary>
        /// Flag, which indicates if report was generated or not.
        /// </summary>
        private bool isReportGenerated;

        /// <summary>
        /// Flag, which indicates, whether to use this report viewer for printing or not.
        /// </summary>
        private bool forPrintView;

        protected HtmlGenericControl NameHeader;

        protected HtmlTableCell SearchInCell;

        protected Panel PrintViewSearchInPnl;

        protected Label SearchInLabel;

        protected DirectorySearchBaseObjectEditor BOEditor;

        protected PanelWithoutID DescriptionPanel;

        protected Label DescriptionLabel;

        protected Panel LinksPanel;

        protected Panel PrintReportPanel;

        protected HyperLink PrintReportLink;

        protected Panel ShowReportOptionsPanel;

        protected HyperLink ShowReportOptionsLink;

        protected Panel HideReportOptionsPanel;

        protected HyperLink HideReportOptionsLink;

        protected Panel ReportOptionsPanel;

        protected UpdatePanel ReportOptionsUpdatePanel;

        protected Panel ReportOptionsBodyPanel;

        protected Button GenerateButton;

        protected Panel UpdateProgressPanel;

        protected Daldalio.Adaxes.Web.UI.Common.Controls.GridView.DirectoryGridView Gr;

        /// <summary>
        /// Gets the key of the control within the query string.
        /// </summary>
        /// <returns>Always <see langword="null"/>.</returns>
        public string QueryStringControlKey
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Restores the query string view state.
        /// </summary>
        /// <param name="state">The query string view state to load.</param>
        /// <param name="forAsyncNavigating">Specifies whether the state should be restored for asynchronous navigating.</param>
        /// <exception cref="ArgumentNullException"><paramref name="state"/> is null.</exception>
        public void LoadQueryStringState(NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            if (forAsyncNavigating == false)
            {
                // The report key is only read on a full navigation. Asynchronous navigation keeps
                // the report that is already loaded.
                this.reportKey = state["key"];

                if (string.IsNullOrEmpty(this.reportKey))
                {
                    return;
                }

                try
                {
                    // A key that is missing from the configuration throws
                    // ConfigurationErrorsException. The error is shown to the user and report
                    // stays null, which hides the viewer in OnInit.
                    this.report = ReportFactory.Create(this.reportKey);
                }
                catch (ConfigurationErrorsException ex)
                {
                    OperationResult opResult = OperationResult.CreateErrorOperationResult(ex, null);
                    ((IPage)this.Page).DisplayResult(opResult);

                    return;
                }
            }

            if (this.report == null)
            {
                return;
            }

            // Options are restored from the query string on the first load or on history
            // navigation, but not on ordinary postbacks, where the posted controls hold the
            // current values.
            if (this.IsPostBack == false || forAsyncNavigating == true)
            {
                AdsPath path = QueryStringUtils.GetAdsPathParameter(state, HttpContextImpl.GetCurrent(this.Context));

                if (path != null)
                {
                    this.BOEditor.SelectedObjectPath = path.ToString();
                }
                else if (forAsyncNavigating == true)
                {
                    // navigating to the base root
                    this.BOEditor.SelectedObjectPath = DirectoryObjectSearcher.RootAdsPath.ToString();
                }

                // A report with no options, or one whose options were restored from a saved state,
                // is generated at once. Otherwise the user must press Generate first.
                bool defaultGridOptions = (report.OptionsControl == null);

                if (state["state"] != null)
                {
                    report.LoadState(state["state"]);
                    defaultGridOptions = true;
                }

                if (defaultGridOptions == true)
                {
                    this.isReportGenerated = true;

                    this.InitGridSearchOptions();
                }
                else if (forAsyncNavigating == true)
                {
                    // On history navigation to a state that was never generated, the grid's filter
                    // and builder are cleared so it stops showing the previous results.
                    this.Gr.SearchFilter = null;
                    this.Gr.SearchFilterAsyncBuilder = null;

                    this.Gr.Update();
                }

                if (forAsyncNavigating == true)
                {
                    // The options panel is an update panel, so it has to be refreshed explicitly
                    // during an asynchronous navigation.
                    this.ReportOptionsUpdatePanel.Update();
                }
            }
        }

        /// <summary>
        /// Saves the query string state.
        /// </summary>
        /// <param name="state">The current query string.</param>
        /// <param name="forAsyncNavigating">Specifies whether the state should be saved for asynchronous navigating.</param>
        /// <exception cref="ArgumentNullException"><paramref name="state"/> is null.</exception>
        public void SaveQueryStringState(NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            // The key is left out for asynchronous history points, because the report does not
            // change during that kind of navigation.
            if (forAsyncNavigating == false && string.IsNullOrEmpty(this.reportKey) == false)
            {
                state.Add("key", this.reportKey);
            }

            // The path is always written, even when it is empty or null.
            state.Add("path", this.BOEditor.SelectedObjectPath);

            if (this.report != null)
            {
                string reportState = this.report.SaveState();

                if (string.IsNullOrEmpty(reportState) == false)
                {
                    state.Add("state", reportState);
                }
            }
        }
   
        /// <summary>
        /// Raises the <see cref="E:Control.Init"/> event.
        /// Performs initialization logic for this user control.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            ((PageBase)this.Page).RegisterRequiresQueryStringState(this);

            if (this.report == null)
            {
                // Without a valid report the whole viewer is hidden, and the later lifecycle
                // methods return early.
                this.Visible = false;
                return;
            }

            if (this.report.OptionsControl != null)
            {
                // The options control is added in Init so that it takes part in view state and
                // posted-data loading.
                this.ReportOptionsBodyPanel.Controls.Add(this.report.OptionsControl);
            }

            this.GenerateButton.Click += this.GenerateButton_Click;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load"/>
        /// event and intializes the web control state.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (this.report == null)
            {
                return;
            }

            this.SearchInCell.Visible = this.report.RequireSearchInParameter;

            // On the first render the show and hide links start hidden; the client script decides
            // which one to display.
            if (this.IsPostBack == false)
            {
                // hide for default values - they are displayed inside next scripts
                this.HideReportOptionsPanel.Style[HtmlTextWriterStyle.Display] = "none";
                this.ShowReportOptionsPanel.Style[HtmlTextWriterStyle.Display] = "none";

                if (this.isReportGenerated == true)
                {
                    // When the report has already been generated, the options are collapsed. When
                    // it has not, there is nothing to print, so the print link is hidden.
                    this.ReportOptionsPanel.Style[HtmlTextWriterStyle.Display] = "none";
                }
                else
                {
                    this.PrintReportPanel.Style[HtmlTextWriterStyle.Display] = "none";
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (this.report == null)
            {
                return;
            }

            NameValueCollection state = new NameValueCollection();
            this.SaveQueryStringState(state, false);
            // The print link carries the same key, path and state, so PrintReport.aspx can rebuild
            // the same report.
            string url = UrlBuilder.BuildUrl("~/PrintReport.aspx", state);
             
            ScriptManager sm = ScriptManager.GetCurrent(this.Page);

            // In an async postback the link element is not re-rendered, so its new URL and the
            // selected path are sent as data items for the client script to apply.
            if (sm != null && sm.IsInAsyncPostBack == true)
            {
                sm.RegisterDataItem(this.PrintReportLink, this.ResolveUrl(url));
                sm.RegisterDataItem(this.BOEditor, this.BOEditor.SelectedObjectPath);
            }
            else
            {
                this.PrintReportLink.NavigateUrl = url;
            }
        }

        /// <summary>
        /// Builds the descriptor object, which contains the data required to instantiate the client UI
        /// widget in the browser.
        /// </summary>
        /// <param name="descriptor">The script component descriptor, to be filled with data.</param>
        /// <exception cref="ArgumentNullException"><paramref name="descriptor"/> is null.</exception>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            // Client references are registered only for elements that are rendered; invisible
            // controls produce no element for the script to find.
            if (this.BOEditor.Visible == true)
            {
                descriptor.AddComponentProperty("directoryDropDownList", this.BOEditor.ClientID);
            }

            if (this.GenerateButton.Visible == true)
            {
                descriptor.AddElementProperty("generateButton", this.GenerateButton.ClientID);
            }

            // The client builds its postback from this reference, which runs validation for the
            // Generate group just as a real click would.
            PostBackOptions options = new PostBackOptions(this.GenerateButton);
            options.PerformValidation = true;
            options.ValidationGroup = this.GenerateButton.ValidationGroup;

            descriptor.AddProperty(
                "generateButtonPostBackReference",
                this.Page.ClientScript.GetPostBackEventReference(options));

            if (this.HideReportOptionsPanel.Visible == true)
            {
                descriptor.AddElementProperty("hideReportOptionsPanel", this.HideReportOptionsPanel.ClientID);
                descriptor.AddElementProperty("hideReportOptionsLink", this.HideReportOptionsLink.ClientID);
            }

            descriptor.AddProperty("isReportGenerated", this.isReportGenerated);
            // The report is never null here, because a viewer with no report is hidden and does
            // not reach this point.
            descriptor.AddProperty("noReportOption", (this.report.OptionsControl == null));

            if (this.PrintReportPanel.Visible == true)
            {
                descriptor.AddElementProperty("printReportPanel", this.PrintReportPanel.ClientID);
                descriptor.AddElementProperty("printReportLink", this.PrintReportLink.ClientID);
            }

            if (this.ReportOptionsPanel.Visible == true)
            {
                descriptor.AddElementProperty("reportOptionsPanel", this.ReportOptionsPanel.ClientID);
            }

            if (this.ShowReportOptionsPanel.Visible == true)
            {
                descriptor.AddElementProperty("showReportOptionsPanel", this.ShowReportOptionsPanel.ClientID);
                descriptor.AddElementProperty("showReportOptionsLink", this.ShowReportOptionsLink.ClientID);
            }

            descriptor.AddElementProperty("updateProgressPanel", this.UpdateProgressPanel.ClientID);

            descriptor.AddComponentProperty("gridView", this.Gr.ClientID);

            descriptor.AddProperty("validationGroup", this.GenerateButton.ValidationGroup);

            // Must match the class that ReportsNavigationPanel appends to the last menu item.
            descriptor.AddProperty("lastReportMenuItemCssClass", "last");
        }

        /// <summary>
        /// Initializes an instance of the component, depending which
        /// language should be used at teh moment.
        /// </summary>
        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            if (this.report != null)
            {
                this.Page.Title = string.Format(CultureInfo.CurrentCulture, global::Resources.Strings.TitleTemplate, report.Name);
                this.NameHeader.InnerText = this.report.Name;
                this.NameHeader.Style["width"] = ReportsResources.ReportHeaderWidth;

                // In print view, MakeForPrintView sets the description from the options-specific
                // text, so it is not overwritten here.
                if (this.ForPrintView == false)
                {
                    this.DescriptionLabel.Text = this.report.Description;
                }
            }

            this.GenerateButton.Text = ReportsResources.Generate;
            this.Gr.EmptyContentMessage = ReportsResources.NoObjectsInReport;
        }

        /// <summary>
        /// Gets or sets a value indicating whether we are using this report viewer for 
        /// printing.
        /// </summary>
        /// <value>
        ///     <c>true</c> if for print view; otherwise, <c>false</c>.
        /// </value>
        public bool ForPrintView
        {
            get
            {
                return this.forPrintView;
            }

            set
            {
                this.forPrintView = value;

                // Setting the property to false does not undo the print-view changes.
                if (value == true)
                {
                    this.MakeForPrintView();
                }
            }
        }

        /// <summary>
        /// Initializes the grid to searching data within report.
        /// </summary>
        private void InitGridSearchOptions()
        {
            string baseObjectPath = this.BOEditor.SelectedObjectPath;

            // The root path and an empty value both become a null BaseObjectPath, which means
            // searching everywhere.
            if (StringComparer.OrdinalIgnoreCase.Equals(baseObjectPath, DirectoryObjectSearcher.RootAdsPath.ToString()))
            {
                baseObjectPath = string.Empty;
            }

            this.Gr.BaseObjectPath = string.IsNullOrEmpty(baseObjectPath) ? null : baseObjectPath;

            try
            {
                this.report.InitDirectoryGridView(this.Gr);
            }
            catch (COMException ex)
            {
                // The filter is cleared when the report fails to build its query, and the grid is
                // not updated.
                this.Gr.SearchFilter = null;

                OperationResult opResult = OperationResult.CreateErrorOperationResult(ex, null);
                ((IPage)this.Page).DisplayResult(opResult);

                return;
            }

            this.Gr.Update();
        }

        /// <summary>
        /// Makes for print view.
        /// </summary>
        private void MakeForPrintView()
        {
            // The editor is hidden but its SelectedObjectPath is still read below, to show the
            // scope as plain text.
            this.Gr.MakeForPrintView();

            this.DescriptionPanel.Width = Unit.Empty;

            this.LinksPanel.Visible = false;

            this.BOEditor.Visible = false;

            this.PrintViewSearchInPnl.Visible = true;

            if (string.IsNullOrEmpty(this.BOEditor.SelectedObjectPath) == true)
            {
                this.SearchInLabel.Text = global::Resources.Strings.Everywhere;
            }
            else
            {
                this.SearchInLabel.Text = AdsiHelper.GetObjectFullName(new AdsPath(this.BOEditor.SelectedObjectPath));
            }

            if (this.report != null)
            {
                this.DescriptionLabel.Text = this.report.OptionsSpecificDescription;
            }
        }

        /// <summary>
        /// Handles the Click event of the <see cref="GenerateButton"/> control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void GenerateButton_Click(object sender, EventArgs e)
        {
            // Stops generation when the option validators fail, for example when the day count is
            // not valid.
            if (this.Page.IsValid == false)
            {
                return;
            }

            // The grid is reset before the new search options are applied, so results from the
            // earlier run are not carried over.
            this.Gr.Reset();
            this.InitGridSearchOptions();

            // to save state if we need go back by Back button
            ((PageBase)this.Page).AddHistoryPoint();
        }
    }
}
