using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.Controls;

namespace Daldalio.Adaxes.Web.UI.UserControls.Reports
{
	public partial class ReportViewer
	{
		protected HtmlGenericControl NameHeader;
		protected HtmlTable SearchInTable;
		protected Label SearchInLabel;
		protected DirectoryDropDownList DirectoryDropDownList;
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
		protected Panel ReportOptionsBodyPanel;
		protected Button GenerateButton;
		protected Panel UpdateProgressPanel;
		protected UpdatePanel GridUpdatePanel;
		protected Panel GridPanel;
		protected DirectoryObjectGrid Grid;
	}
}
