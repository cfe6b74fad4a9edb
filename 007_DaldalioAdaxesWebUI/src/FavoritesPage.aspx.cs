/*
 * Page that lists the user's favorites. It marks My Favorites as the selected main menu item and
 * sets the page title. Before rendering, it copies the favorites control's current container path
 * into the navigation panel so both show the same location. Whether the page is available is taken
 * from the MyFavorites component setting in the web interface configuration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Favorites;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.UI
{
    public class FavoritesPage : Web.UI.Common.Pages.PageBase
    {
        protected UI.Favorites.UserControls.FavoritesNavigationPanel NavPanel;
        protected UI.Favorites.UserControls.FavoritesControl Ctrl;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The cast Master property below is used, so this throws if the page is not hosted in
            // the Skeleton master page.
            this.Master.SelectedMainMenuItem = Web.UI.Common.Controls.MainMenuItemType.MyFavorites;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Done in PreRender so the panel shows the container as it stands after postback
            // events have been handled. The path is copied into a new array, so later changes to
            // the control's list do not alter the panel's value.
            IList<string> containerPath = this.Ctrl.CurrentContainerPath;
            this.NavPanel.CurrentContainerPath = new string[containerPath.Count];
            containerPath.CopyTo(this.NavPanel.CurrentContainerPath, 0);
        }

        #region PageBase members

        protected override bool IsPageComponentEnabled
        {
            get { return WebInterfaceSection.ReadOnlyInstance.MyFavoritesComponent.Enabled; }
        }

        protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }

            base.BuildRequiredCssFilesCollection(files);
            files.Add("FavoritesPage.css");
        }

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            // The title is built from the shared title template with the My Favorites string as
            // its argument, formatted with the current culture.
            this.Title = string.Format(CultureInfo.CurrentCulture, Strings.TitleTemplate, Strings.MyFavorites);
        }

        #endregion

        #region Strongly typed Master Page properties

        public new Web.UI.Common.MasterPages.Skeleton Master
        {
            get { return (Web.UI.Common.MasterPages.Skeleton)base.Master; }
        }

        #endregion
    }
}
