/*
 * Code-behind for the page that creates a new directory object. Construction delegates the page
 * logic to a CreateObjectPagePresenter bound to this page. Whatever control that logic provides is
 * hosted as the single child of ObjectCreatorContainer. The page adds its own stylesheet and
 * carries the objectType query parameter into the saved query-string state for ordinary
 * navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Utils;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI
{
    /// <summary>
    /// Displays a UI for creating a new AD object.
    /// </summary>
    public class CreateObject : Web.UI.ManageDirectory.Pages.DirectoryObjectControlPage
    {
        private CreateObjectPagePresenter presenter;

        protected UI.ManageDirectory.UserControls.BrowseDirectoryNavigationPanel BrowseSubmenu;
        protected Panel ObjectCreatorContainer;

        public CreateObject()
        {
            // The presenter receives the page during construction, before ASP.NET runs any
            // lifecycle events, so it is in place for every later stage.
            this.presenter = new CreateObjectPagePresenter(this);
        }

        protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }

            base.BuildRequiredCssFilesCollection(files);
            files.Add("ManageDirectoryPages.css");
        }

        protected override void SetMainControl(Control objectControl)
        {
            if (objectControl == null)
            {
                throw new ArgumentNullException("objectControl");
            }

            // Clearing first ensures the container holds only the control just supplied, even if
            // this is called more than once.
            this.ObjectCreatorContainer.Controls.Clear();
            this.ObjectCreatorContainer.Controls.Add(objectControl);
        }

        public override void SaveQueryStringState(NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            base.SaveQueryStringState(state, forAsyncNavigating);

            // objectType is carried over only for ordinary navigation. An empty or missing value
            // is not written, so no blank parameter is added.
            if (!forAsyncNavigating)
            {
                if (!string.IsNullOrEmpty(this.Context.Request.QueryString["objectType"]))
                {
                    state.Add("objectType", this.Context.Request.QueryString["objectType"]);
                }
            }
        }

        protected CreateObjectPagePresenter Presenter
        {
            get { return this.presenter; }
        }

        #region Strongly typed Master Page properties

        public new Web.UI.Common.MasterPages.Skeleton Master
        {
            // The cast throws InvalidCastException if the page is configured with a master page
            // other than Skeleton.
            get { return (Web.UI.Common.MasterPages.Skeleton)base.Master; }
        }

        #endregion
    }
}
