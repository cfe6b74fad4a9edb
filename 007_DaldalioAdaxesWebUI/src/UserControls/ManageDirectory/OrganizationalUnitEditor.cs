/*
 * Edits an organizational unit. It gives the DirectoryObjectEditor base its MV form view and the
 * OU header, and after the base load runs it passes the edited object's context to the create-new
 * repeater.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;
    using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

    public class OrganizationalUnitEditor : DirectoryObjectEditor
    {
        protected CreateNewRepeater CreateNewRepeater;
        protected OrganizationalUnitHeader OrganizationalUnitHeader;
        protected DirectoryObjectFormView MV;

        protected override DirectoryObjectFormView FormView
        {
            get { return MV; }
        }

        // the edited object's header
        protected override DirectoryObjectHeaderBase Header
        {
            get { return OrganizationalUnitHeader; }
        }


        /// <summary>
        /// <see cref="Control.OnLoad"/>
        /// </summary>
        /// <param name="e"><see cref="Control.OnLoad"/></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Assigned after base.OnLoad has run, so the repeater receives the context as the base
            // load left it.
            CreateNewRepeater.TargetObjectContext = TargetObjectContext;
        }

    }

}
