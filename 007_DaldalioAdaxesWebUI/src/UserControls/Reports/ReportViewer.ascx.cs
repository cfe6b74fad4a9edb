/*
 * Hosts one report chosen by the "key" query parameter. OnInit creates the report through
 * ReportFactory and adds its options control. OnLoad may generate the report at once, and
 * GenerateButton_Click builds the grid's search filter from the options and the container picked
 * in the directory drop-down. The grid's visibility, filter and base path survive postbacks
 * through control state. The report options travel in the print link's "state" parameter and come
 * back through LoadState. BuildScriptDescriptor passes client IDs and flags to the client-side
 * component, and MakeForPrintView switches the same control to a read-only print layout.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.Reports;
using Daldalio.Adaxes.Web.UI.UserControls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls.Reports
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/UserControls/Reports/ReportViewerControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.ReportViewerControl")]
	public partial class ReportViewer : ScriptUserControlBase
	{
		/// <summary>
		/// Stays null when the request has no "key" or the report could not be created; each later
		/// stage checks it and then skips the report work.
		/// </summary>
		private IReport report;
		/// <summary>
		/// Set only on a first request that generates the report at once. It is sent to the client
		/// script, and OnLoad uses it to choose which panel starts hidden.
		/// </summary>
		private bool isReportGenerated;
		private bool forPrintView;

		public bool ForPrintView
		{
			get { return forPrintView; }

			// Setting true applies the print layout at once; OnPreRender applies it again while
			// the flag is still set.
			set
			{
				forPrintView = value;

				if (value)
				{
					MakeForPrintView();
				}
			}
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);

			// Element and component properties are added only for visible controls, because hidden
			// server controls are not rendered and their client IDs would match nothing in the
			// page.
			if (DirectoryDropDownList.Visible)
			{
				descriptor.AddComponentProperty(
					"directoryDropDownList",
					DirectoryDropDownList.ClientID);
			}

			if (GenerateButton.Visible)
			{
				descriptor.AddElementProperty("generateButton", GenerateButton.ClientID);
			}

			// Gives the client script the same postback the button raises, including validation of
			// the button's validation group, so script can start generation and still run the
			// validators.
			PostBackOptions options = new PostBackOptions(GenerateButton);
			options.PerformValidation = true;
			options.ValidationGroup = GenerateButton.ValidationGroup;
			descriptor.AddProperty(
				"generateButtonPostBackReference",
				Page.ClientScript.GetPostBackEventReference(options));

			if (HideReportOptionsPanel.Visible)
			{
				descriptor.AddElementProperty("hideReportOptionsPanel", HideReportOptionsPanel.ClientID);
				descriptor.AddElementProperty("hideReportOptionsLink", HideReportOptionsLink.ClientID);
			}

			descriptor.AddProperty("isReportGenerated", isReportGenerated);
			descriptor.AddProperty("noReportOption", report == null || report.OptionsControl == null);

			if (PrintReportPanel.Visible)
			{
				descriptor.AddElementProperty("printReportPanel", PrintReportPanel.ClientID);
				descriptor.AddElementProperty("printReportLink", PrintReportLink.ClientID);
			}

			if (ReportOptionsPanel.Visible)
			{
				descriptor.AddElementProperty("reportOptionsPanel", ReportOptionsPanel.ClientID);
			}

			if (ShowReportOptionsPanel.Visible)
			{
				descriptor.AddElementProperty("showReportOptionsPanel", ShowReportOptionsPanel.ClientID);
				descriptor.AddElementProperty("showReportOptionsLink", ShowReportOptionsLink.ClientID);
			}

			descriptor.AddElementProperty("updateProgressPanel", UpdateProgressPanel.ClientID);

			descriptor.AddProperty("validationGroup", GenerateButton.ValidationGroup);

			// Collects the client IDs of the validator callout extenders inside the report's
			// options so the client script can reach them.
			if (report != null && report.OptionsControl != null)
			{
				Control c = report.OptionsControl;
				List<string> l = new List<string>();
				FindValidatorCallouts(c, l);
				descriptor.AddProperty("validatorCallouts", l);
			}

			descriptor.AddProperty(
				"lastReportMenuItemCssClass",
				"last");
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			if (report != null)
			{
				Page.Title = String.Format(
					CultureInfo.CurrentCulture,
					Strings.TitleTemplate,
					report.Name);

				NameHeader.InnerText = report.Name;
				NameHeader.Style["width"] = ReportsStrings.ReportHeaderWidth;

				DescriptionLabel.Text = report.Description;
			}

			GenerateButton.Text = ReportsStrings.Generate;

			Grid.NoObjectsMessage = ReportsStrings.NoObjectsInReport;
		}

		/// <summary>
		/// Reads back the four-slot array written by SaveControlState, so the slot order must stay
		/// the same in both methods. A null state returns before even the base state is loaded.
		/// </summary>
		protected override void LoadControlState(object savedState)
		{
			if (savedState == null)
			{
				return;
			}

			object[] state = (object[])savedState;

			base.LoadControlState(state[0]);

			GridPanel.Visible = (bool)state[1];
			Grid.SearchFilter = (string)state[2];
			Grid.SearchBaseObjectPath = (string)state[3];
		}

		protected override object SaveControlState()
		{
			object[] state = new object[4];

			state[0] = base.SaveControlState();
			state[1] = GridPanel.Visible;
			state[2] = Grid.SearchFilter;
			state[3] = Grid.SearchBaseObjectPath;

			return state;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Without a "key" the control does nothing: report stays null, control state is not
			// registered and the button gets no handler.
			if (String.IsNullOrEmpty(Request.QueryString["key"]))
			{
				return;
			}

			Page.RegisterRequiresControlState(this);

			DirectoryDropDownList.DropDownListWidth = new Unit(250, UnitType.Pixel);
			ManagedDomainCache mdc = new ManagedDomainCache(ExecutionContext.NearestService);
			DirectoryDropDownList.SetRootDomains(mdc.GetDomains(true), String.Empty);

			try
			{
				// A ConfigurationErrorsException is shown as an error result and the whole control
				// is hidden. The report stays null, so OnLoad and OnPreRender skip their report
				// work.
				report = ReportFactory.Create(Request.QueryString["key"]);
			}
			catch (ConfigurationErrorsException ex)
			{
				OperationResult result = new OperationResult(ex, null);
				DisplayResult(result);
				Visible = false;
				return;
			}

			// The options control is added during Init so it is in the control tree before
			// postback data and view state are processed, which lets its inputs keep their values.
			// InitReport configures the report first.
			if (report.OptionsControl != null)
			{
				InitReport(report);
				ReportOptionsBodyPanel.Controls.Add(report.OptionsControl);
			}

			Grid.AutoGenerateFavoriteTriggers = (ExecutionContext.CurrentUser.AdmObject != null);

			if (!IsPostBack)
			{
				Grid.SetVisibleColumns("Name", @"Parent", "Description");
			}

			GenerateButton.Click += GenerateButton_Click;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (report == null)
			{
				return;
			}

			if (!IsPostBack)
			{
				// On a first request the report is generated at once when it has no options to
				// fill in, or when a "state" parameter restores saved options. For example, a
				// print URL with key and state loads that state and shows results without a click.
				bool autoGenerate = (report.OptionsControl == null);

				if (!String.IsNullOrEmpty(Request.QueryString["path"]))
				{
					DirectoryDropDownList.SelectedObjectPath = Request.QueryString["path"];
				}
				if (!String.IsNullOrEmpty(Request.QueryString["state"]))
				{
					report.LoadState(Request.QueryString["state"]);
					autoGenerate = true;
				}

				if (autoGenerate)
				{
					isReportGenerated = true;
					InitGridSearchOptions();
				}

				// Both the show and hide option links start hidden. Then either the options panel
				// (report already generated) or the print panel (not yet generated) is hidden too.
				HideReportOptionsPanel.Style[HtmlTextWriterStyle.Display] = "none";
				ShowReportOptionsPanel.Style[HtmlTextWriterStyle.Display] = "none";

				if (isReportGenerated)
				{
					ReportOptionsPanel.Style[HtmlTextWriterStyle.Display] = "none";
				}
				else
				{
					PrintReportPanel.Style[HtmlTextWriterStyle.Display] = "none";
				}
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (report != null)
			{
				// Builds the print URL from the same key, grid base path and saved report state
				// that OnLoad reads back on a first request.
				Dictionary<String, String> queryParams = new Dictionary<string, string>();
				queryParams.Add("key", Request.QueryString["key"]);
				if (!String.IsNullOrEmpty(Grid.SearchBaseObjectPath))
				{
					queryParams.Add("path", Grid.SearchBaseObjectPath);
				}

				string stateParam = report.SaveState();
				if (!String.IsNullOrEmpty(stateParam))
				{
					queryParams.Add("state", stateParam);
				}

				string printReportBaseUrl = UrlBuilder.BuildUrl("~/PrintReport.aspx", queryParams);
				ScriptManager sm = ScriptManager.GetCurrent(Page);
				// During an async postback the link is not necessarily re-rendered, so the
				// resolved URL is sent as a data item for the client script. On a full render,
				// NavigateUrl is set and the HyperLink resolves "~" itself.
				if (sm.IsInAsyncPostBack)
				{
					sm.RegisterDataItem(PrintReportLink, ResolveUrl(printReportBaseUrl));
				}
				else
				{
					PrintReportLink.NavigateUrl = printReportBaseUrl;
				}
			}

			if (ForPrintView)
			{
				MakeForPrintView();
			}
		}

		private void InitGridSearchOptions()
		{
			// A selection equal to the directory root, compared ignoring case, is passed to the
			// report and the grid as an empty base path.
			string rootObjPath = DirectoryDropDownList.SelectedObjectPath;
			if (StringComparer.OrdinalIgnoreCase.Equals(
					rootObjPath,
					DirectoryObjectInfoDalc.RootAdsPath.ToString()))
			{
				rootObjPath = String.Empty;
			}

			GridPanel.Visible = true;

			// If the report cannot build its filter, the COM error is displayed and the grid is
			// hidden, and the previous filter and base path stay as they were.
			try
			{
				Grid.SearchFilter = report.BuildSearchFilter(rootObjPath, this);
			}
			catch (COMException comEx)
			{
				DisplayResult(new OperationResult(comEx, null));
				GridPanel.Visible = false;
				return;
			}

			Grid.SearchBaseObjectPath = rootObjPath;
			Grid.PageIndex = 0;
		}

		/// <summary>
		/// Only DaysNumberReport and ManagerBasedUsersReport get settings here. Both get the
		/// "Generate" validation group, and the days report also gets its text box CSS class.
		/// </summary>
		private static void InitReport(IReport report)
		{
			DaysNumberReport daysNumberReport = report as DaysNumberReport;
			if (daysNumberReport != null)
			{
				daysNumberReport.DaysNumberTextBoxCssClass = "textBox";
				daysNumberReport.ValidatorsValidationGroup = "Generate";
			}

			ManagerBasedUsersReport mbuReport = report as ManagerBasedUsersReport;
			if (mbuReport != null)
			{
				mbuReport.ValidatorsValidationGroup = "Generate";
			}
		}

		/// <summary>
		/// Walks the control tree depth-first, adding each ValidatorCalloutExtender's client ID; it
		/// does not descend into an extender's own children.
		/// </summary>
		private static void FindValidatorCallouts(Control ctrl, List<string> result)
		{
			foreach (Control child in ctrl.Controls)
			{
				ValidatorCalloutExtender vce = child as ValidatorCalloutExtender;
				if (vce != null)
				{
					result.Add(vce.ClientID);
				}
				else
				{
					FindValidatorCallouts(child, result);
				}
			}
		}

		/// <summary>
		/// Replaces the directory drop-down with a label holding the selected object's full name,
		/// hides the links and the width limit, and swaps in the options-specific description.
		/// </summary>
		private void MakeForPrintView()
		{
			Grid.ForPrintView = true;

			DescriptionPanel.Width = new Unit();
			LinksPanel.Visible = false;
			DirectoryDropDownList.Visible = false;

			SearchInLabel.Visible = true;
			SearchInLabel.Text = AdsiHelper.GetObjectFullName(new AdsPath(DirectoryDropDownList.SelectedObjectPath));

			if (report != null)
			{
				DescriptionLabel.Text = report.OptionsSpecificDescription;
			}
		}

		/// <summary>
		/// OnLoad never builds the filter on postbacks, so this click handler is what refreshes the
		/// grid after Generate.
		/// </summary>
		private void GenerateButton_Click(object sender, EventArgs e)
		{
			InitGridSearchOptions();
		}
	}
}
