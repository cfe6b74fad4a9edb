/*
 * Turns the view's list of object path strings into search settings (base path, scope and filter)
 * so that the page finds exactly those objects. Load parses the paths and drops any that fail to
 * parse. It groups the DN-type paths by server, ignoring case, and then picks one of three setups
 * by the number of distinct servers: none, one, or several. A COM error raised anywhere in this
 * chain is shown through the view as an operation result instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Represents the presenter for <see cref="IPrintObjectsPage"/>.
	/// </summary>
	public class PrintObjectsPagePresenter : PresenterBase<IPrintObjectsPage>
	{
		public PrintObjectsPagePresenter(IPrintObjectsPage view)
			: base(view)
		{
		}

		#region PresenterBase<IPrintObjectsPage> Members

		public override void Load()
		{
			try
			{
				base.Load();

				// Malformed paths are skipped silently, so a page whose every path is malformed
				// ends in the no-objects branch below.
				List<AdsPath> objectPaths = GetObjectsToSearchPaths();
				Dictionary<string, List<string>> groupedObjectDNs = GroupObjectsByServer(objectPaths);

				// No groups means that no path parsed, or that none of them was of DN type.
				if (groupedObjectDNs.Count == 0)
				{
					SetSettingsForNoObjects();
					return;
				}

				if (groupedObjectDNs.Count == 1)
				{
					// With exactly one group, the loop only reads its key. For example, paths that
					// all point to "dc1" give server "dc1" with all of their DNs.
					string server = null;
					foreach (KeyValuePair<string, List<string>> pair in groupedObjectDNs)
					{
						server = pair.Key;
						break;
					}
					SetSettingsForOneServer(server, groupedObjectDNs[server]);
				}
				else
				{
					SetSettingsForManyServers(groupedObjectDNs);
				}
			}
			catch (COMException ex)
			{
				// This also catches COM errors rethrown by SetSettingsForOneServer. Any view
				// properties already assigned before the failure are not reset here.
				OperationResult result = new OperationResult(ex, null);
				View.DisplayResult(result);
			}
		}

		#region Private methods

		/// <summary>
		/// Each path the AdsPath constructor rejects with FormatException or ArgumentException is
		/// dropped. The list keeps the order of the view's paths.
		/// </summary>
		private List<AdsPath> GetObjectsToSearchPaths()
		{
			List<AdsPath> objectPaths = new List<AdsPath>(View.PrintObjectPaths.Count);
			foreach (string objectPath in View.PrintObjectPaths)
			{
				try
				{
					AdsPath adsPath = new AdsPath(objectPath);
					objectPaths.Add(adsPath);
				}
				catch (FormatException) { }
				catch (ArgumentException) { }
			}
			return objectPaths;
		}

		private static Dictionary<string, List<string>> GroupObjectsByServer(List<AdsPath> objectPaths)
		{
			// Keys ignore case, so "DC1" and "dc1" share one list. Paths not of DN type are
			// skipped, and duplicate DNs are kept.
			Dictionary<string, List<string>> groupedObjects = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < objectPaths.Count; i++)
			{
				AdsPath adsPath = objectPaths[i];
				if (adsPath.PathType != AdsPathType.DN)
				{
					continue;
				}
				string server = adsPath.Server;
				string dn = adsPath.DN;
				List<string> dns;
				if (!groupedObjects.TryGetValue(server, out dns))
				{
					dns = new List<string>();
					groupedObjects.Add(server, dns);
				}
				dns.Add(dn);
			}
			return groupedObjects;
		}

		#region Settings for target objects group

		private void SetSettingsForNoObjects()
		{
			// A base-scope search on the replicated-partition configuration container, with a
			// filter that negates the presence of objectClass, keeps the search valid while
			// matching nothing.
			View.SearchBaseObjectPath = View.ExecutionContext.NearestService.Backend.GetConfigurationContainerPath(
				"ReplicatedPartition");
			View.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
			View.SearchFilter = "(!(objectClass=*))";
		}

		private void SetSettingsForOneServer(string server, List<string> objectDNs)
		{
			AdsPath rdpPath = new AdsPath(View.ExecutionContext.NearestService.Backend.GetConfigurationContainerPath(
				"ReplicatedPartition"));
			// The server comparison ignores case, matching the grouping dictionary.
			if (StringComparer.OrdinalIgnoreCase.Equals(rdpPath.Server, server))
			{
				// RDP is in the same domain, so use it as the search base object
				View.SearchBaseObjectPath = rdpPath.ToString();
			}
			else
			{
				// RDP is in another domain, need to get the default naming contexts from the server
				AdsPath rootDSEPath = new AdsPath(server, "RootDSE");
				// Binds to the chosen server's RootDSE with the current user's credential so that
				// the search base can become that server plus its defaultNamingContext DN.
				IAdmTop rootDSE = AdmObjectFactory.GetObject<IAdmTop>(rootDSEPath,
					View.ExecutionContext.CurrentUser.Identity.Credential,
					default(ADS_AUTHENTICATION_ENUM));
				try
				{
					string defaultNamingContextDN = (string)((IADs)rootDSE).Get("defaultNamingContext");
					View.SearchBaseObjectPath = new AdsPath(server, defaultNamingContextDN).ToString();
				}
				catch (COMException ex)
				{
					if (ex.ErrorCode == unchecked ((int) 0x8000500D))
					{
						// The server doesn't provide the default naming context
						View.SearchBaseObjectPath = null;
					}
					else
					{
						// Any other COM error propagates to the catch in Load.
						throw;
					}
				}
			}
			// Subtree scope with an OR of distinguishedName equality terms. For example, DNs A and
			// B give one filter that matches either object.
			View.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			View.SearchFilter = FilterBuilder.CombineWithOr("distinguishedName", objectDNs);
		}

		private void SetSettingsForManyServers(Dictionary<string, List<string>> groupedObjectDNs)
		{
			List<string> objectsDN = new List<string>();
			foreach (KeyValuePair<string, List<string>> pair in groupedObjectDNs)
			{
				objectsDN.AddRange(pair.Value);
			}
			// Objects span several servers, so no single base applies. The base is null, and the
			// DNs from every server are merged into one OR filter.
			View.SearchBaseObjectPath = null;
			View.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			View.SearchFilter = FilterBuilder.CombineWithOr("distinguishedName", objectsDN);
		}

		#endregion Settings for target objects group

		#endregion Private methods

		#endregion PresenterBase<IPrintObjectsPage> Members
	}
}
