namespace Daldalio.Adaxes.Web.UI
{
	public partial class Print
	{
		protected global::System.Web.UI.HtmlControls.HtmlForm PrintForm;
		protected global::System.Web.UI.ScriptManager SManager;
		protected global::System.Web.UI.UpdatePanel InfoMessageUpdatePanel;
		protected global::Daldalio.Adaxes.Web.UI.UserControls.OperationResultViewer ORViewer;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder;
		protected global::Daldalio.Adaxes.Web.UI.UserControls.Footer Footer;
	}
}
