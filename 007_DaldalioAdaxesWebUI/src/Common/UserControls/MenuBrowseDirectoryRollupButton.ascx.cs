/*
 * Sets up a rollup button holding a directory tree from the read-only web-interface configuration,
 * and turns a node selection into a redirect. OnInit copies the size limit, the visible root nodes
 * and an object-type filter into the tree, then subscribes to node selection. The handler sends
 * the browser to the home page for the root directory node, and to the object view page with the
 * node's path for any other node.
 */
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
    public class MenuBrowseDirectoryRollupButton : UserControl
    {
        protected BrowseDirectoryTreeViewRollupButton RBtn;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            BrowseActiveDirectorySettingsElement browseAdSettings
                = WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings.BrowseActiveDirectorySettings;

            RBtn.TreeView.SizeLimit = browseAdSettings.BrowseTreeViewSizeLimit;
            
            // The capacity is the configured count plus one for the business-unit type, which is
            // always added first. Business units therefore appear in the tree whatever the
            // configuration lists.
            List<string> objectTypes = new List<string>(browseAdSettings.BrowseTreeViewObjectTypes.Count + 1);
            objectTypes.Add("adm-BusinessUnit");
            foreach (string objectType in browseAdSettings.BrowseTreeViewObjectTypes)
            {
                objectTypes.Add(objectType);
            }
            RBtn.TreeView.FetchChildNodesFilter = FilterBuilder.CreateObjectTypesFilter(objectTypes);

            RBtn.TreeView.DisplayDomains = browseAdSettings.DisplayBrowseActiveDirectoryNode;
            RBtn.TreeView.DisplayBusinessUnitsNode = browseAdSettings.DisplayBrowseBusinessUnitsNode;

            // we don't want to postback for root Active Directory node
            RBtn.TreeView.CannotInitiatePostBackNodesExtraInfo.Add(DirectoryObjectSearcher.RootAdsPath.ToString());

            RBtn.TreeViewNodeSelected += new EventHandler<TreeViewNodeEventArgs>(RBtn_TreeViewNodeSelected);
        }

        void RBtn_TreeViewNodeSelected(object sender, TreeViewNodeEventArgs e)
        {
            string url;
            string nodeAdsPath = e.NodeExtraInfo;

            // The comparison is ordinal and ignores case, so a root path differing only in letter
            // case still leads to the home page.
            if (StringComparer.OrdinalIgnoreCase.Equals(
                nodeAdsPath, DirectoryObjectSearcher.RootAdsPath.ToString()))
            {
                url = "~/Default.aspx";
            }
            else
            {
                url = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", nodeAdsPath);
            }

            // Stored operation results are cleared before leaving. The URL then goes through the
            // safe-redirect check before Response.Redirect, which ends the current request.
            OperationResultViewer.ResetOperationResults();
            url = UrlBuilder.GetSafeRedirectUrl(url);
            Response.Redirect(url);
        }
    }
}
