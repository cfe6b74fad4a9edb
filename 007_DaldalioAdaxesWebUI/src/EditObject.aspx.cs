/*
 * Code-behind for the page that edits a directory object. An EditObjectPagePresenter bound to this
 * page drives it, and the editor control it yields becomes the only child of
 * ObjectEditorContainer. The page is reported as disabled when the "edit" operation is switched
 * off in the web interface configuration. It also adds its own stylesheet and exposes the Skeleton
 * master page with a strong type.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls;
using Daldalio.Adaxes.Adsi;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI
{
    /// <summary>
    /// Displays a UI for editing of AD objects.
    /// </summary>
    public class EditObject : Web.UI.ManageDirectory.Pages.DirectoryObjectControlPage
    {
        private EditObjectPagePresenter presenter;

        protected UI.ManageDirectory.UserControls.BrowseDirectoryNavigationPanel BrowseSubmenu;
        protected Panel ObjectEditorContainer;

        #region Constructors

        public EditObject()
        {
            this.presenter = new EditObjectPagePresenter(this);
        }

        #endregion

        #region Protected members

        protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }

            base.BuildRequiredCssFilesCollection(files);
            files.Add("ManageDirectoryPages.css");
        }

        protected override bool IsPageComponentEnabled
        {
            get
            {
                // Reads the shared read-only configuration instance. Disabling the "edit"
                // operation there turns this whole page component off.
                return !ConfigurationHelper.IsOperationDisabled("edit", WebInterfaceSection.ReadOnlyInstance);
            }
        }

        protected override void SetMainControl(Control objectControl)
        {
            if (objectControl == null)
            {
                throw new ArgumentNullException("objectControl");
            }

            // Replaces, rather than appends to, any previously hosted editor.
            this.ObjectEditorContainer.Controls.Clear();
            this.ObjectEditorContainer.Controls.Add(objectControl);
        }

        protected EditObjectPagePresenter Presenter
        {
            get { return this.presenter; }
        }

        #endregion

        #region Strongly typed Master Page properties

        public new Web.UI.Common.MasterPages.Skeleton Master
        {
            // Throws InvalidCastException if the page is configured with a master page other than
            // Skeleton.
            get { return (Web.UI.Common.MasterPages.Skeleton)base.Master; }
        }

        #endregion
    }
}
