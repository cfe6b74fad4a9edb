/*
 * Page that shows a single directory-object control inside ControlPanel, with its availability
 * switched by the MyProperties component setting. A presenter is created in the constructor and
 * kept for the page's lifetime. When the base class's MainControl setter runs, it calls
 * SetMainControl here, which puts the given control into the panel.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.ManageDirectory;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.UI
{
    public class MyProperties : DirectoryObjectControlPage
    {
        private MyPropertiesPagePresenter presenter;

        protected BrowseDirectoryNavigationPanel browseNavigationPanel;
        protected Panel ControlPanel;

        public MyProperties()
        {
            presenter = new MyPropertiesPagePresenter(this);
        }

        public new Skeleton Master
        {
            get { return (Skeleton)base.Master; }
        }

        protected override void BuildRequiredCssFilesCollection(ICollection<String> files)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }

            base.BuildRequiredCssFilesCollection(files);

            // Adds the manage-directory stylesheet after the base files, keeping whatever the base
            // put in first.
            files.Add("ManageDirectoryPages.css");
        }

        protected override bool IsPageComponentEnabled
        {
            get { return WebInterfaceSection.ReadOnlyInstance.MyPropertiesComponent.Enabled; }
        }

        protected override void SetMainControl(Control objectControl)
        {
            if (objectControl == null)
            {
                throw new ArgumentNullException("objectControl");
            }

            // The panel is cleared before the new control is added, so setting MainControl again
            // replaces the old control rather than adding a second one.
            ControlPanel.Controls.Clear();
            ControlPanel.Controls.Add(objectControl);
        }
    }
}
