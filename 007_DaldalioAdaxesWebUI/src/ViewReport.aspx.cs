using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Reports.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI
{
	/// <summary>
	/// Represents ASP.NET web page that shows reports.
	/// </summary>
	public class ViewReport : PageBase
	{
		protected Panel LinksPanel;
		protected Panel ReportPanel;
		protected ReportViewer Viewer;

		/// <summary>
		/// Initializes page.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// A non-empty "key" query value switches from the links list to the report view;
			// without it both panels keep their markup visibility.
			if (!string.IsNullOrEmpty(this.Request.QueryString["key"]))
			{
				this.LinksPanel.Visible = false;
				this.ReportPanel.Visible = true;
			}
		}

		/// <summary>
		/// Changes selected main menu item.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Runs after base load so the master page is initialized; this highlights Reports in
			// the main menu.
			this.Master.SelectedMainMenuItem = MainMenuItemType.Reports;
		}

		/// <summary>
		/// Gets value that indicates whether <c>ReportsComponent</c> is enabled.
		/// </summary>
		protected override bool IsPageComponentEnabled
		{
			// When the reports component is disabled in configuration, the base page treats this
			// page as unavailable.
			get { return WebInterfaceSection.ReadOnlyInstance.ReportsComponent.Enabled; }
		}

		/// <summary>
		/// Specifies the list of required CSS files for the page and its controls.
		/// </summary>
		/// <param name="files"></param>
		protected override void BuildRequiredCssFilesCollection(System.Collections.Generic.ICollection<string> files)
		{
			if (null == files)
			{
				throw new ArgumentNullException("files");
			}
			base.BuildRequiredCssFilesCollection(files);
			// Added after the base files, so report styles can override common ones.
			files.Add(Utils.CssFileNames.ReportsPage);
		}

		/// <summary>
		/// Sets title of the page.
		/// </summary>
		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();
			String title = String.Format(System.Globalization.CultureInfo.CurrentCulture, global::Resources.Strings.TitleTemplate, global::Resources.Strings.Reports);
			// With additional assignment to fix ASP.NET rendering title code bug,
			// which can encode tag inside title in some national cultures.
			String stringFix = title;
			// The title is assigned twice on purpose, as the comment above explains; removing the
			// second assignment can bring back the encoding problem.
			this.Title = title;
			this.Title = stringFix;
		}

		/// <summary>
		/// Gets strongly-typed master page.
		/// </summary>
		public new Web.UI.Common.MasterPages.Skeleton Master
		{
			get
			{
				// This cast throws if the master page is not Skeleton.
				return (Web.UI.Common.MasterPages.Skeleton)base.Master;
			}
		}
	}
}
