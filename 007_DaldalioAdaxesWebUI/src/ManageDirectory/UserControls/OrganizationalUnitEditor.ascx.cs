/*
 * Edits an existing organizational unit. The base DirectoryObjectEditor receives the MV form view
 * and the OrganizationalUnitHeader through two property overrides. On load, the create-new
 * repeater is pointed at the same target object the editor works on.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    /// <summary>
    /// Organizational Unit editor control.
    /// </summary>
    public class OrganizationalUnitEditor : DirectoryObjectEditor
    {
        protected CreateNewRepeater CreateNewRepeater;
        protected OrganizationalUnitHeader OrganizationalUnitHeader;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView MV;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection GeneralSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection AddressSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection OtherSection;
        
        /// <summary>
        /// Hands the MV form view to the base editor.
        /// </summary>
        protected override Controls.DirectoryObjectFormView FormView
        {
            get { return MV; }
        }
        
        /// <summary>
        /// Supplies the organizational unit header as the editor's header.
        /// </summary>
        protected override DirectoryObjectHeaderBase Header
        {
            get { return OrganizationalUnitHeader; }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The base load runs before the repeater is assigned, so the repeater gets
            // TargetObjectInfo as it stands after the base load.
            base.OnLoad(e);
            // Assign target object to the "Create new object" control, so that the control knows on
            // which AO to create new objects.
            CreateNewRepeater.TargetObjectInfo = TargetObjectInfo;
        }
    }
}
