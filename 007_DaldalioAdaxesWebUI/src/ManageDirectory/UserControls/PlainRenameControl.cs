namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    using System.Web.UI.HtmlControls;

    using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

    /// <summary>
    /// UI provides displaying of Group rename user control.
    /// </summary>
    /// <devdoc>
    /// Class is UI provides displaying of Group rename user control.
    /// </devdoc>
    public class PlainRenameControl : DirectoryObjectRenameControl
    {
        protected HtmlTableRow ObjHeaderRow;

        protected SimpleDirectoryObjectHeader GroupHeader;

        protected DirectoryObjectFormView MainView;

        protected override DirectoryObjectFormView FormView
        {
            get
            {
                return this.MainView;
            }
        }

        protected override HtmlTableRow HeaderRow
        {
            get
            {
                return this.ObjHeaderRow;
            }
        }

        protected override DirectoryObjectHeader Header
        {
            get
            {
                return this.GroupHeader;
            }
        }
    }
}
