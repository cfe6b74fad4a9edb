/*
 * Hosts a DirectoryObjectFormView for renaming a group, giving DirectoryObjectEditor the form view
 * and GroupHeader through the overrides.
 */
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    /// <summary>
    /// Host for <see cref="DirectoryObjectFormView"/> for group renaming.
    /// </summary>
    public class GroupRenameControl : DirectoryObjectEditor
    {
        protected GroupHeader GroupHeader;
        protected DirectoryObjectFormView MainView;
        protected DirectoryObjectFormViewSection NameSection;
        protected DirectoryObjectFormViewSection OtherSections;

        protected override DirectoryObjectFormView FormView
        {
            get { return MainView; }
        }

        protected override DirectoryObjectHeaderBase Header
        {
            get { return GroupHeader; }
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // Set after the base pre-render so it overrides any earlier visibility: the rename
            // page does not offer a link to itself.
            GroupHeader.RenameLinkVisible = false;
        }
    }
}
