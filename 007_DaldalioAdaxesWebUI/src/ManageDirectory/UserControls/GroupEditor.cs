/*
 * Supplies the group editing page's form view and GroupHeader to DirectoryObjectEditor through the
 * FormView and Header overrides, adding no logic of its own.
 */
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    /// <summary>
    /// Host for <see cref="DirectoryObjectFormView"/> for group editing.
    /// </summary>
    public class GroupEditor : DirectoryObjectEditor
    {
        protected GroupHeader GroupHeader;
        protected DirectoryObjectFormView MV;
        protected DirectoryObjectFormViewSection GeneralSection;

        protected override DirectoryObjectFormView FormView
        {
            get { return MV; }
        }

        protected override DirectoryObjectHeaderBase Header
        {
            get { return GroupHeader; }
        }
    }
}
