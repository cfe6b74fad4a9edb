/*
 * Editor for a container object that places a "create new" strip of child object types beside its
 * form. The strip is given the same target object each time the editor's target is set. It stays
 * visible only while the control is in the whole-control display mode, so it is hidden in every
 * other mode.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    using System.Web.UI.HtmlControls;

    using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
    using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

    /// <summary>
    /// UI provides displaying and managing user control.
    /// </summary>
    /// <devdoc>
    /// Class is UI provides displaying and managing user control.
    /// </devdoc>
    public class ContainerEditor : DirectoryObjectEditor
    {
        protected HtmlTableRow NewObjRow;
        protected CreateNewRepeater CObjRep;

        protected HtmlTableRow ObjHeaderRow;
        protected SimpleDirectoryObjectHeader HeaderCtrl;

        protected DirectoryObjectFormView MainView;

        protected override void OnTargetObjectSet()
        {
            base.OnTargetObjectSet();

            // Passes the target on so that the repeater can work out the creatable child types
            // from that object's path and permissions in its own OnLoad.
            this.CObjRep.TargetObject = this.TargetObject;
        }

        protected override DirectoryObjectFormView FormView
        {
            get
            {
                return this.MainView;
            }
        }

        protected override void SetDisplayMode(DirectoryObjectFormViewControlDisplayMode mode)
        {
            base.SetDisplayMode(mode);

            // hide create new ribbon if we are making edits
            this.NewObjRow.Visible = mode == DirectoryObjectFormViewControlDisplayMode.WholeControl;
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
                return this.HeaderCtrl;
            }
        }
    }
}
