namespace Daldalio.Adaxes.Web.UI.Common.MasterPages
{
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using Daldalio.Adaxes.Web.UI.Common.Controls;
	using Daldalio.Adaxes.Web.UI.Common.UserControls;
	using UpdatePanel = Daldalio.Adaxes.Web.UI.Common.Controls.UpdatePanel;

	/// <summary>
	/// Contains methods and properties to manipulate the print master page.
	/// </summary>
	public class Print : BaseMasterPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm PrintForm;
		protected System.Web.UI.ScriptManager SManager;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.BaseMasterManager MasterManager;
		protected System.Web.UI.UpdatePanel InfoMessageUpdatePanel;
		protected Daldalio.Adaxes.Web.UI.Common.UserControls.OperationResultViewer ORViewer;
		protected System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder;
		protected Daldalio.Adaxes.Web.UI.Common.UserControls.Footer Footer;

		/// <summary>
		/// Gets the operation result viewer.
		/// </summary>
		/// <value>The operation result viewer.</value>
		protected override OperationResultViewer OperationResultViewer
		{
			get { return ORViewer; }
		}

		/// <summary>
		/// Gets the operation result update panel.
		/// </summary>
		/// <value>The operation result update panel.</value>
		protected override System.Web.UI.UpdatePanel OperationResultUpdatePanel
		{
			get { return InfoMessageUpdatePanel; }
		}

		/// <summary>
		/// Gets the master page manager.
		/// </summary>
		/// <value>The master page manager.</value>
		protected override BaseMasterManager MasterPageManager
		{
			get { return MasterManager; }
		}
	}
}
