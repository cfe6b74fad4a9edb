/*
 * Page for copying a directory object, following a presenter pattern. The page creates a
 * CopyObjectPagePresenter in its constructor and hands it the markup controls through the explicit
 * _ICopyObjectPage members. It adds its stylesheet, reports itself disabled when the configuration
 * disables the "copy" operation, and exposes the master page as Skeleton.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;

namespace Daldalio.Adaxes.Web.UI
{
    /// <summary>
    /// Inherits the directory path and query-string handling of DirectoryObjectPage.
    /// </summary>
    public class CopyObject : Daldalio.Adaxes.Web.UI.ManageDirectory.Pages.DirectoryObjectPage, CopyObjectPagePresenter._ICopyObjectPage
    {
        private CopyObjectPagePresenter presenter;

        protected BrowseDirectoryNavigationPanel BrowseSubmenu;
        
        protected Daldalio.Adaxes.Web.UI.Common.Controls.Panel MainPnl;
        protected Daldalio.Adaxes.Web.UI.Common.Controls.Label TitleTextLbl;
        protected Daldalio.Adaxes.Web.UI.Common.Controls.Label StepLbl;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.CopyObjectControl COCtrl;

        #region ctor
        /// <summary>
        /// The presenter is built before the page lifecycle starts; it reads the controls through
        /// the interface members, which return null until the markup fields are assigned.
        /// </summary>
        public CopyObject()
        {
            this.presenter = new CopyObjectPagePresenter(this);
        } 
        #endregion ctor

        #region implemeting _ICopyObjectPage interface
        /// <summary>
        /// These explicit members map the presenter's abstract controls to the fields declared for
        /// the page markup.
        /// </summary>
        IPanel CopyObjectPagePresenter._ICopyObjectPage.MainPanel 
        {
            get { return this.MainPnl; }
        }

        ILabel CopyObjectPagePresenter._ICopyObjectPage.TitleTextLabel
        {
            get { return this.TitleTextLbl; }
        }

        ILabel CopyObjectPagePresenter._ICopyObjectPage.TitleStepLabel
        {
            get { return this.StepLbl; }
        }

        ICopyObjectControl CopyObjectPagePresenter._ICopyObjectPage.CopyObjectControl
        {
            get { return this.COCtrl; }
        }
        #endregion implemeting _ICopyObjectPage interface

        /// <summary>
        /// The base collection is filled first, and the manage-directory stylesheet is appended
        /// after it.
        /// </summary>
        protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
        {
            if (files == null)
                throw new ArgumentNullException("files");

            base.BuildRequiredCssFilesCollection(files);
            files.Add("ManageDirectoryPages.css");
        }

        /// <summary>
        /// Disabled when the web interface configuration lists "copy" among disabled operations.
        /// </summary>
        protected override bool IsPageComponentEnabled
        {
            get
            {
                return !ConfigurationHelper.IsOperationDisabled(
                    "copy", WebInterfaceSection.ReadOnlyInstance);
            }
        }

        protected CopyObjectPagePresenter Presenter
        {
            get { return this.presenter; }
        }

        /// <summary>
        /// Hides the base Master property with a typed version; the cast throws if the master page
        /// is not a Skeleton.
        /// </summary>
        public new Skeleton Master
        {
            get { return (Skeleton)base.Master; }
        }
    }
}
