namespace Daldalio.Adaxes.Web.UI
{
	public partial class Simple
	{
		protected global::System.Web.UI.HtmlControls.HtmlForm MainForm;
		protected global::System.Web.UI.ScriptManager SManager;
		protected global::System.Web.UI.WebControls.Label WelcomeLabel;
		protected global::System.Web.UI.WebControls.HyperLink HelpLink;
		protected global::System.Web.UI.UpdatePanel ORPanel;
		protected global::Daldalio.Adaxes.Web.UI.UserControls.OperationResultViewer ORViewer;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder Content;
		protected global::Daldalio.Adaxes.Web.UI.UserControls.Footer Footer;
	}
}
