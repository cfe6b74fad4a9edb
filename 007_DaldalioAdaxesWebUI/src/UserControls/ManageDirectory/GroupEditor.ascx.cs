/*
 * Edits a group. The FormView and Header overrides give the DirectoryObjectEditor base its MV form
 * view and GroupHeader; the page adds no behavior of its own.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

    public class GroupEditor : DirectoryObjectEditor
    {
        protected SimpleDirectoryObjectHeader GroupHeader;
        protected DirectoryObjectFormView MV;

        #region Protected Properties (2)

        protected override DirectoryObjectFormView FormView
        {
            get
            {
                return this.MV;
            }
        }

        protected override DirectoryObjectHeaderBase Header
        {
            get
            {
                return this.GroupHeader;
            }
        }

        #endregion
    }
}
