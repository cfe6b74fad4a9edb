/*
 * Renders a hyperlink to a directory object and keeps the object's path in view state. At
 * pre-render it fills the link's URL template and its text from that path.
 */
using System;
using System.Globalization;
using System.Security.Permissions;
using System.Web;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Utils;
using IntControls = Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Directory object HyperLink that can navigate to various pages
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class DirectoryObjectHyperLink : HyperLink
	{
		const string keyDirectoryObjectPath = "DirectoryObjectPath";

		/// <summary>
		/// Gets or sets Directory object path
		/// </summary>
		/// <remarks>
		/// Can be resolved to AdsPath or string object
		/// </remarks>
		public object DirectoryObjectPath
		{
			get
			{
				return ViewState[keyDirectoryObjectPath];
			}
			set
			{
				// Null and empty strings are stored as null, and other strings are parsed into an
				// AdsPath. Any non-string value is cast to AdsPath, so values of other types throw
				// InvalidCastException.
				ViewState[keyDirectoryObjectPath] = 
					(value == null)
						? null
						: value.GetType() == typeof(string)
							? (string.IsNullOrEmpty((string) value))
								? (null)
								: (object) (new AdsPath((string) value))
							: (AdsPath) value;

					
			}
		}


		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
            AdsPath path = (AdsPath)DirectoryObjectPath;
            if (path != null)
            {
                // NavigateUrl is used as a format string whose {0} receives the URL-encoded path,
                // so it must be set before pre-render. A URL without {0} comes out unchanged.
                NavigateUrl = string.Format(CultureInfo.InvariantCulture, NavigateUrl, Context.Server.UrlEncode(path.ToString()));
                Text = AdsiHelper.ExtractObjectName(path);
            }
		}
	}
}
