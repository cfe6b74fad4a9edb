/*
 * Hyperlink to a directory object. The path is kept in view state as an AdsPath; at pre-render
 * NavigateUrl is used as a format string whose {0} receives the URL-encoded path, and Text becomes
 * the object name taken from the path.
 */
using System;
using System.Security.Permissions;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class DirectoryObjectHyperLink : HyperLink
	{
		#region Constants

		private const string keyDirectoryObjectPath = "DirectoryObjectPath";

		#endregion

		#region Public properties

		public object DirectoryObjectPath
		{
			get
			{
				return ViewState[keyDirectoryObjectPath];
			}
			set
			{
				AdsPath path;
				// Null and empty strings both store null, which leaves NavigateUrl and Text
				// untouched at pre-render; other strings are parsed into an AdsPath, and any other
				// value is cast, throwing if it is not an AdsPath.
				if (value == null)
				{
					path = null;
				}
				else if (value.GetType() == typeof(string))
				{
					string pathString = (string)value;
					if (string.IsNullOrEmpty(pathString))
					{
						path = null;
					}
					else
					{
						path = new AdsPath(pathString);
					}
				}
				else
				{
					path = (AdsPath)value;    
				}
				ViewState[keyDirectoryObjectPath] = path;
			}
		}

		#endregion

		#region Event handlers

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			AdsPath path = (AdsPath)DirectoryObjectPath;
			if (path != null)
			{
				// Runs on each pre-render and only when a path is set; for NavigateUrl
				// "~/View.aspx?dn={0}" the encoded path replaces {0}.
				NavigateUrl = string.Format(CultureInfo.InvariantCulture, NavigateUrl, Context.Server.UrlEncode(path.ToString()));
				Text = AdsiHelper.ExtractObjectName(path);
			}
		}

		#endregion
	}
}
