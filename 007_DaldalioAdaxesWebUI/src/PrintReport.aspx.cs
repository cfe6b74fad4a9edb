using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.Reports.UserControls;
using Daldalio.Adaxes.Web.Common.Controls;
namespace Daldalio.Adaxes.Web.UI
{
	/// <summary>
	/// Represents the page to print the report.
	/// </summary>
	// ReSharper disable once ClassNeverInstantiated.Global
	public class PrintReport : PageBase
	{
		/// <summary>
		/// Viewer of operation results.
		/// </summary>
		protected OperationResultViewer OperationResultViewer;

		/// <summary>
		/// Viewer of the report.
		/// </summary>
		protected ReportViewer ReportViewer;

		/// <summary>
		/// <see cref="System.Web.UI.Control.OnInit"/>
		/// </summary>
		protected override void OnInit(System.EventArgs e)
		{
			base.OnInit(e);

			// Set during OnInit so the viewer is already in print view by the time it loads and
			// renders the report.
			ReportViewer.ForPrintView = true;
		}

		/// <summary>
		/// <see cref="PageBase.IsPageComponentEnabled"/>
		/// </summary>
		protected override bool IsPageComponentEnabled
		{
			get
			{
				// The page is available only while the reports component is enabled in
				// configuration.
				return WebInterfaceSection.ReadOnlyInstance.ReportsComponent.Enabled;
			}
		}

		/// <summary>
		/// <see cref="PageBase.BuildRequiredCssFilesCollection"/>
		/// </summary>
		protected override void BuildRequiredCssFilesCollection(System.Collections.Generic.ICollection<string> files)
		{
			if ( files == null )
			{
				throw new System.ArgumentNullException("files");
			}

			base.BuildRequiredCssFilesCollection(files);

			// Added after the base stylesheets, so report styles come later in the collection.
			files.Add("ReportsPage.css");
		}
	}
}
