/*
 * Renders a breadcrumb trail for the favorites container being browsed. The container path is kept
 * in view state. At pre-render, the path is walked from the signed-in user's root favorites
 * container, one trail item is added per container found, and the list is bound to the repeater.
 * The item-bound handler is hooked up in OnInit, so it is in place before that bind; it fills each
 * link and marks the last one as the current location.
 */
#region Using directives

using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;

using Resources;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Favorites;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using HyperLink = System.Web.UI.WebControls.HyperLink;
using Repeater = Daldalio.Adaxes.Web.UI.Common.Controls.Repeater;

#endregion Using directives


namespace Daldalio.Adaxes.Web.UI.Favorites.UserControls {
    public class FavoritesNavigationPanel: NavigationPanelBase {
        #region Controls

        protected PanelWithoutID BrowsePanel;
        protected Repeater SubMenuPathRepeater;

        #endregion Controls


        #region Overrides

        protected override void OnInit(System.EventArgs e) {
            base.OnInit(e);

            SubMenuPathRepeater.ItemDataBound += SubMenuPathRepeater_ItemDataBound;
        }


        protected override void OnPreRender(System.EventArgs e) {
            base.OnPreRender(e);

            List<string> containerPath = new List<string>();
            List<SubMenuPathItem> submenuPathItems = new List<SubMenuPathItem>();
            // The root entry always comes first and points to the empty path, so the trail has at
            // least one item even with no user object or an empty path.
            submenuPathItems.Add(new SubMenuPathItem(
                Strings.MyFavorites, FavoritesUtils.CreateUrlForContainerPath(containerPath)));

            IHttpContext context = HttpContextImpl.GetCurrent(Context);

            AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(context);

            if (userInfo.AdmObject != null) {
                IAdmFavoriteObjectContainer container = userInfo.AdmObject.Favorites.RootContainer;
                // Example: path {"A","B"} with both found gives My Favorites, A (URL built for
                // [A]), B (URL built for [A,B]); if B is missing, the loop stops after A, dropping
                // B and anything after it.
                for (int i = 0; i < CurrentContainerPath.Length; ++i) {
                    string pathElement = CurrentContainerPath[i];
                    try {
                        container = container.ChildContainers.GetItem(pathElement);
                    }
                    catch (KeyNotFoundException) {
                        break;
                    }
                    // The element is added only after a successful lookup, so each item's URL is
                    // built from the path of containers that actually exist at the moment of the
                    // call.
                    containerPath.Add(pathElement);
                    submenuPathItems.Add(new SubMenuPathItem(
                        container.Name, FavoritesUtils.CreateUrlForContainerPath(containerPath)));
                }
            }

            SubMenuPathRepeater.DataSource = submenuPathItems;
            SubMenuPathRepeater.DataBind();
        }

        protected override void HideBrowseDirectoryControls() {
            BrowsePanel.Visible = false;
        }

        #endregion Overrides


        #region Properties

        public string[] CurrentContainerPath {
            // Falls back to an empty array when nothing is stored, so the loop in OnPreRender then
            // runs zero times.
            get { return ViewStateAccessor.GetValue<string[]>("CurrentContainerPath", new string[0]); }
            set {  ViewStateAccessor.SetValue("CurrentContainerPath", value); }
        }

        #endregion Properties


        #region Events handling

        void SubMenuPathRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e) {
            // Header, footer and separator templates carry no data item, so they are skipped.
            if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem)
                return;

            SubMenuPathItem containerPathItem = (SubMenuPathItem) e.Item.DataItem;
            HyperLink link = (HyperLink) e.Item.FindControl("Link");
            link.NavigateUrl = containerPathItem.Url;
            // Container names come from data, so they are HTML-encoded before being shown as link
            // text.
            link.Text = HttpUtility.HtmlEncode(containerPathItem.Name);

            // Relies on OnPreRender having bound a List; the last item loses its trailing
            // separator and is drawn bold as the current location.
            if (e.Item.ItemIndex == ((List<SubMenuPathItem>) SubMenuPathRepeater.DataSource).Count - 1) {
                e.Item.FindControl("Separator").Visible = false;
                link.CssClass = "bold";
            }
        }

        #endregion Events handling


        #region Private nested types

        private class SubMenuPathItem {
            public SubMenuPathItem(string name, string url) {
                this.name = name;
                this.url = url;
            }

            public string Name {
                get { return name; }
            }

            public string Url {
                get { return url; }
            }

            private string name;
            private string url;
        }

        #endregion Private nested types
    }
}
