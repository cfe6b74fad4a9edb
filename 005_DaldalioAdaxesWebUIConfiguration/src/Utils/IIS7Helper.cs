/*
 * Probes whether the IIS management API can be used and queries IIS through ServerManager.
 * CheckIIS7 turns a failure to load that API into a returned exception, and DemandIIS7 shows that
 * failure to the user as a message box and returns false. GetUrlIIS7 and GetSiteIdIIS7 find the
 * site whose virtual directory points at a given physical folder, yielding its first usable http
 * URL or its id. GetSiteInfosIIS7 lists every site by id and name. Each query opens its own
 * ServerManager and disposes it before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.IO;

using Microsoft.Web.Administration;
using Daldalio.Adaxes.Web.UI.Configuration.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

using WFWin32Window = System.Windows.Forms.IWin32Window;
using WFMessageBox = System.Windows.Forms.MessageBox;
using WFMessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using WFMessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using WFMessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton;

using StrCmp = System.StringComparer;
using oic = System.StringComparison;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	static class IIS7Helper
	{
		const oic oic = oic.OrdinalIgnoreCase;

		const string msAdminConfigName = "Microsoft.Web.Administration";

		static readonly StrCmp cmp = StrCmp.OrdinalIgnoreCase;

		/// <summary>
		/// NoInlining keeps the references to Microsoft.Web.Administration in separate JIT-compiled
		/// methods, so a missing assembly surfaces inside this try block as a FileNotFoundException
		/// rather than when the caller is compiled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Exception CheckIIS7()
		{
			// When AuthSettingIISHelper reports IsIISAdsAvailable, the probe is skipped and null
			// means the API is usable.
			if (AuthSettingIISHelper.IsIISAdsAvailable)
			{
				return null;
			}

			try
			{
				IIS7DemandAction();
				return null;
			}
			catch (FileNotFoundException ex)
			{
				if (String.IsNullOrEmpty(ex.FileName))
				{
					throw; // unknown issue
				}

				// Only a failure to load Microsoft.Web.Administration itself, matched by a
				// case-insensitive name prefix, becomes the repair message; other missing files
				// propagate.
				if (!ex.FileName.StartsWith(msAdminConfigName, oic))
				{
					throw; // unknown issue
				}

				var friendlyEx = new InvalidOperationException(Strings.IIS7BrokenRepairErrorText, ex);
				return friendlyEx;
			}
			catch (Exception ex)
			{
				return ex;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void IIS7DemandAction()
		{
			// this is an API, we cannot rely on dll state.
			// this is not the most reliable method to check for IIS7 API availability,
			// but OK:
			using (ServerManager man = new ServerManager())
			{
				// just to be sure check just a byte of API functions with delayed execution:
				var count = man.Sites.Count;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetUrlIIS7(string vdirPath)
		{
			var man = new ServerManager();

			try
			{
				foreach (var site in man.Sites)
				{
					foreach (var app in site.Applications)
					{
						var vdirCol = app.VirtualDirectories;
						var vdir = vdirCol.FirstOrDefault(v => AuthSettingIISHelper.PhysPathEquals(vdirPath, v.PhysicalPath));
						if (vdir != null)
						{
							IEnumerable<Binding> siteBindings = site.Bindings.Where(b => cmp.Equals(Uri.UriSchemeHttp, b.Protocol));
							var appPath = app.Path;

							// Bindings are tried in order. If none yields a non-empty URL, the
							// search moves on to further applications and sites and ends in null.
							foreach (Binding bind in siteBindings)
							{
								var url = AuthSettingIISHelper.ParseBindingForUrl(bind.BindingInformation);
								url = AuthSettingIISHelper.Combine(url, appPath);
								if (!String.IsNullOrEmpty(url))
								{
									return url;
								}
							}
						}
					}
				}
			}
			finally
			{
				if (man != null)
				{
					man.Dispose();
				}
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static WebsiteInfoItem[] GetSiteInfosIIS7()
		{
			var items = new List<WebsiteInfoItem>();

			using (var man = new ServerManager())
			{
				foreach (var site in man.Sites)
				{
					items.Add(new WebsiteInfoItem { Id = site.Id, Text = site.Name });
				}
			}

			return items.ToArray();
		}

		internal static long GetSiteIdIIS7(string path)
		{
			var man = new ServerManager();

			try
			{
				var sites = from aSite in man.Sites
							from app in aSite.Applications
							from vdir in app.VirtualDirectories
							where AuthSettingIISHelper.PhysPathEquals(path, vdir.PhysicalPath)
							select aSite;

				var site = sites.FirstOrDefault();
				if (site == null)
				{
					// -1 means no virtual directory of any site points at path.
					return -1L;
				}

				return site.Id;
			}
			finally
			{
				if (man != null)
				{
					man.Dispose();
				}
			}
		}

		internal static bool DemandIIS7(WFWin32Window owner, string caption)
		{
			var ex = IIS7Helper.CheckIIS7();
			if (ex != null)
			{
				WFMessageBox.Show(
					owner,
					Strings.IIS7BrokenRepairErrorText,
					caption,
					WFMessageBoxButtons.OK,
					WFMessageBoxIcon.Hand,
					WFMessageBoxDefaultButton.Button1,
					MainForm.CurrentCultureMessageBoxOptions);

				return false;
			}
			return true;
		}
	}
}
