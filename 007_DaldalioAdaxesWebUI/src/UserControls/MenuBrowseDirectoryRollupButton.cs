/*
 * Turns a directory tree selection in the rollup button into navigation: the root node goes to the
 * home page and any other node to the object view page with its ADSI path in the query string.
 */
using System;

using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
	public class MenuBrowseDirectoryRollupButton : System.Web.UI.UserControl
	{
		protected BrowseDirectoryRollupButton RBtn;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			RBtn.SelectTreeViewNode += RBtn_ObjectSelect;
		}

		private void RBtn_ObjectSelect(object sender, SelectTreeViewNodeEventArgs e)
		{
			string url;
			DirectoryObjectExtraInfo objectInfo = (DirectoryObjectExtraInfo) e.SelectedNodeInfo.ExtraInfo;
			if (DirectoryObjectInfoDalc.RootAdsPath.Equals(objectInfo.ObjectInfo.Path))
			{
				url = "~/Default.aspx";
			}
			else
			{
				url = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", objectInfo.ObjectInfo.Path.ToString());
			}
			// Cleared before redirecting so the next page does not show stale operation results;
			// Response.Redirect ends the current response.
			OperationResultViewer.ResetOperationResults();
			Response.Redirect(url);
		}
	}
}
