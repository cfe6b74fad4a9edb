/*
 * Renames a group through the DirectoryObjectEditor base, with its own MainView form and a simple
 * header, and keeps the header's rename link hidden on this page.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;

    using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

    public class GroupRenameControl : DirectoryObjectEditor
    {
        protected SimpleDirectoryObjectHeader GroupHeader;
        protected DirectoryObjectFormView MainView;

        #region Protected Properties (2)

        protected override DirectoryObjectFormView FormView
        {
            get
            {
                return this.MainView;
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

        #region Protected Methods (1)

        protected override void OnPreRender(EventArgs e)
        {
            //call base.OnPreRender() so the PreRender event is raised, then hide the rename link on the rename page.
            base.OnPreRender(e);

            // Set after the base pre-render, so this overrides any visibility the base gave the
            // link during that step.
            this.GroupHeader.RenameLinkVisible = false;
        }

        #endregion
    }
}
