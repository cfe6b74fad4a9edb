/*
 * Edits a user object. The base DirectoryObjectEditor gets the MV form view and the PersonHeader
 * through two property overrides, and this class adds no behavior of its own. The seven section
 * fields are not referenced here.
 */
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    /// <summary>
    /// User editor control.
    /// </summary>
    public class UserEditor : DirectoryObjectEditor
    {
        protected PersonHeader UserHeader;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView MV;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection GeneralSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection OrganizationSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection PhonesSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection AddressSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection AccountSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection ProfileSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection OtherSection;

        /// <summary>
        /// Hands the MV form view to the base editor.
        /// </summary>
        protected override Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView FormView
        {
            get { return this.MV; }
        }

        /// <summary>
        /// The person header, also used by UserViewer and UserRenameControl, serves as this
        /// editor's header.
        /// </summary>
        protected override DirectoryObjectHeaderBase Header
        {
            get { return this.UserHeader; }
        }
    }
}
