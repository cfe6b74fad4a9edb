/*
 * Dialog master page: maps the three abstract members of BaseMasterPage to its markup-declared
 * manager, result viewer and the UpdatePanel around that viewer.
 */
namespace Daldalio.Adaxes.Web.UI.Common.MasterPages
{
    public class Dialog : BaseMasterPage
    {
        #region Controls

        /// <summary>
        /// Control fields populated by ASP.NET from the markup IDs. The overrides below return
        /// them, so they are null until the control tree has been built.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm DialogForm;
        protected System.Web.UI.ScriptManager SManager;
        protected Daldalio.Adaxes.Web.UI.Common.Controls.BaseMasterManager MasterManager;
        protected System.Web.UI.UpdatePanel ORViewerPanel;
        protected Daldalio.Adaxes.Web.UI.Common.UserControls.OperationResultViewer ORViewer;
        protected System.Web.UI.WebControls.ContentPlaceHolder Content;

        #endregion

        #region BaseMasterPage members

        protected override Daldalio.Adaxes.Web.UI.Common.Controls.BaseMasterManager MasterPageManager
        {
            get { return this.MasterManager; }
        }

        protected override Daldalio.Adaxes.Web.UI.Common.UserControls.OperationResultViewer OperationResultViewer
        {
            get { return this.ORViewer; }
        }

        protected override System.Web.UI.UpdatePanel OperationResultUpdatePanel
        {
            get { return this.ORViewerPanel; }
        }

        #endregion
    }
}
