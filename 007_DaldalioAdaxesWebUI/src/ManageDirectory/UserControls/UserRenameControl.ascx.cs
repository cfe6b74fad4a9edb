/*
 * Renames a user through the base DirectoryObjectEditor, using MainView as its form and the person
 * header. The header's rename link is hidden before rendering.
 */
using System;
using System.ComponentModel;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    /// <summary>
    /// User Editor control.
    /// </summary>
    public class UserRenameControl : DirectoryObjectEditor
    {
        protected PersonHeader UserHeader;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView MainView;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection NameSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormViewSection OtherSections;

        /// <summary>
        /// Gets MainView FormView control
        /// </summary>
        protected override Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView FormView
        {
            // Exposes MainView as the form view for the base editor.
            get { return MainView; }
        }

        protected override DirectoryObjectHeaderBase Header
        {
            get { return UserHeader; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Set after the base pre-render, so it overrides any visibility chosen for the link
            // earlier in the page cycle.
            UserHeader.RenameLinkVisible = false;
        }
    }
}
